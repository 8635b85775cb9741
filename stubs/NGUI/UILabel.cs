// Stand-in for NGUI's UILabel: a widget showing a text in a bitmap font.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;

	public string text
	{
		get { return mText; }
		set { mText = (value != null) ? value : ""; }
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { mFont = value; }
	}
}
