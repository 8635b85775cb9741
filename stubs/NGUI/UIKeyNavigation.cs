// Stand-in for NGUI's UIKeyNavigation: the objects that a controller or the arrow keys move the
// selection to from this one.
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour
{
	public GameObject onLeft;
	public GameObject onRight;
	public GameObject onUp;
	public GameObject onDown;
}
