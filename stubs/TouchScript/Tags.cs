// Stand-in for TouchScript's Tags: the set of tags of a touch ("Touch", "Mouse", "Pen", ...).
using System.Collections.Generic;

namespace TouchScript
{
	public sealed class Tags
	{
		readonly List<string> tagList = new List<string>();

		internal Tags(params string[] tags)
		{
			if (tags == null)
			{
				return;
			}
			for (int i = 0; i < tags.Length; i++)
			{
				if (!string.IsNullOrEmpty(tags[i]) && !tagList.Contains(tags[i]))
				{
					tagList.Add(tags[i]);
				}
			}
		}

		public bool HasTag(string tag)
		{
			return tag != null && tagList.Contains(tag);
		}
	}
}
