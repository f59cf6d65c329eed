using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// Shows a list of choices over the current page and returns the one picked, or null when the
	/// sheet is cancelled or there is nothing to show it on.
	/// </summary>
	public static class ActionSheet
	{
		public static async Task<ActionSheetItem> Show(List<ActionSheetItem> items, string title = null)
		{
			var page = Application.Current?.MainPage;
			if (page == null || items == null || items.Count == 0)
				return null;

			while (page.Navigation?.ModalStack?.LastOrDefault() is Page modal && modal != page)
				page = modal;

			var destructive = items.FirstOrDefault(x => x.IsDestructive);
			var buttons = items.Where(x => x != destructive).Select(x => x.Label).ToArray();
			var result = await page.DisplayActionSheet(title, L.T("Cancel"), destructive?.Label, buttons);

			return items.FirstOrDefault(x => x.Label == result);
		}
	}
}
