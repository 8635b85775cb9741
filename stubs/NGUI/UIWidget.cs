// Stand-in for NGUI's UIWidget: a rectangle drawn by the UI (colour, alpha, size), centred on its
// transform. Nothing is drawn here; the host reads what a widget shows from these members.
using UnityEngine;

public class UIWidget : UIRect
{
	public delegate void OnDimensionsChanged();

	// Raised when width or height changes
	public OnDimensionsChanged onChange;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			mColor = c;
		}
	}

	public int width
	{
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	void SetDimensions(int w, int h)
	{
		// NGUI keeps widgets at least 2 pixels wide and high
		if (w < 2)
		{
			w = 2;
		}
		if (h < 2)
		{
			h = 2;
		}
		if (w == mWidth && h == mHeight)
		{
			return;
		}
		mWidth = w;
		mHeight = h;
		if (onChange != null)
		{
			onChange();
		}
	}

	// Bottom-left, top-left, top-right, bottom-right, in world space (pivot at the centre; rotation
	// is not taken into account)
	public Vector3[] worldCorners
	{
		get
		{
			Vector3 position = transform.position;
			Vector3 scale = transform.lossyScale;
			float halfW = mWidth * 0.5f * scale.x;
			float halfH = mHeight * 0.5f * scale.y;
			Vector3[] corners = new Vector3[4];
			corners[0] = new Vector3(position.x - halfW, position.y - halfH, position.z);
			corners[1] = new Vector3(position.x - halfW, position.y + halfH, position.z);
			corners[2] = new Vector3(position.x + halfW, position.y + halfH, position.z);
			corners[3] = new Vector3(position.x + halfW, position.y - halfH, position.z);
			return corners;
		}
	}
}
