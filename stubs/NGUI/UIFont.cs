// Stand-in for NGUI's UIFont: a bitmap font, which may be redirected to a replacement font (the
// game swaps its pixel font for a unicode one for some languages).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			UIFont rep = value;
			if (rep == this)
			{
				rep = null;
			}
			// No loops of replacements
			if (rep != null && rep.replacement == this)
			{
				rep.replacement = null;
			}
			mReplacement = rep;
		}
	}
}
