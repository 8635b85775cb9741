// Stand-in for NGUI's UILabel: a widget showing a text in a bitmap font.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = (value != null) ? value : ""; }
	}

	public UIFont bitmapFont
	{
		set { }
	}
}
