// Stand-in for NGUI's UITable: lays its (active) children out in one column, one under another,
// from the table's origin downwards, each taking its UIWidget's height (scaled), or a fixed cell
// height when it has no widget (NGUI measures all the widgets under each child instead).
using UnityEngine;

public class UITable : MonoBehaviour
{
	const float FallbackCellHeight = 20f;

	public void Reposition()
	{
		Transform table = transform;
		float top = 0f;
		for (int i = 0; i < table.childCount; i++)
		{
			Transform child = table.GetChild(i);
			if (child == null || !child.gameObject.activeSelf)
			{
				continue;
			}

			UIWidget widget = child.GetComponent<UIWidget>();
			float height = (widget != null) ? widget.height * Mathf.Abs(child.localScale.y) : FallbackCellHeight;

			// Widgets are centred on their transform
			Vector3 position = child.localPosition;
			child.localPosition = new Vector3(position.x, top - height * 0.5f, position.z);
			top -= height;
		}
	}
}
