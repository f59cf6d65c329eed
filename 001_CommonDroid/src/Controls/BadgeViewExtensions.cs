/*
 * Adds a depth-first search over an Android view tree that returns the first descendant of a
 * requested view type, or null when none exists.
 */
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Common.Droid.Utilities;
using Android.Graphics.Drawables.Shapes;
using Android.Content;
using Common.Utilities;

namespace Common.Droid.Controls
{
	static class BadgeViewExtensions
    {
		public static T FindChildOfType<T>(this ViewGroup parent) where T : View
		{
			if (parent == null)
				return null;
			
			if (parent.ChildCount == 0)
				return null;

			// Children are checked in index order, and each child group is searched fully before
			// the next sibling, so a deep match in an early branch wins over a later direct child.
			for (var i = 0; i < parent.ChildCount; i++)
			{
				var child = parent.GetChildAt(i);

				if (child is T t)
					return t;

				if (child is ViewGroup viewGroup)
				{
					var result = viewGroup.FindChildOfType<T>();
					if (result != null)
						return result;
				}
			}

			return null;
		}
    }

}
