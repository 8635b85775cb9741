// Stand-in for NGUI's UIPanel: the container that draws the widgets under it. Nothing is drawn here.

public class UIPanel : UIRect
{
}
