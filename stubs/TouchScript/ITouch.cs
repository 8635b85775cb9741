// Stand-in for TouchScript's ITouch (and its TouchPoint implementation): one finger on the screen, with
// the tags of the input that made it, the layer it hit and its position in screen pixels (origin
// at the bottom left, as Unity's screen coordinates).
using UnityEngine;
using TouchScript.Layers;

namespace TouchScript
{
	public interface ITouch
	{
		Tags Tags { get; }
		TouchLayer Layer { get; }
		Vector2 Position { get; }
	}

	internal sealed class TouchPoint : ITouch
	{
		readonly Tags tags;
		readonly TouchLayer layer;
		readonly Vector2 position;

		internal TouchPoint(int id, Vector2 position, Tags tags, TouchLayer layer)
		{
			this.position = position;
			this.tags = tags;
			this.layer = layer;
		}

		public Tags Tags
		{
			get { return tags; }
		}

		public TouchLayer Layer
		{
			get { return layer; }
		}

		public Vector2 Position
		{
			get { return position; }
		}
	}
}
