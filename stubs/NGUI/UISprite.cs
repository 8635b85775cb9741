// Stand-in for NGUI's UISprite: a widget showing an image from an atlas (no image here: the
// widget's colour, size and visibility are all there is).
public class UISprite : UIWidget
{
}
