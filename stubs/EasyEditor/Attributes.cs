// Stand-in for EasyEditor: the inspector attributes the game carries (they change nothing at run time).
using System;

namespace EasyEditor
{
	public class InspectorAttribute : Attribute
	{
		public string group;
		public bool foldable;
		public string rendererType;
	}

	public class VisibilityAttribute : Attribute
	{
		public VisibilityAttribute(string method, params object[] values) { }
	}

	public class GroupsAttribute : Attribute
	{
		public GroupsAttribute(string[] groups) { }
	}
}
