using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// Shows a list of choices over the current page and returns the one picked, or null when the
	/// sheet is cancelled or there is nothing to show it on. Missing (null) and disabled items can't
	/// be picked.
	/// </summary>
	public static class ActionSheet
	{
		public static async Task<ActionSheetItem> Show(List<ActionSheetItem> items, string title = null, ImageSource icon = null, string description = null)
		{
			var choices = GetChoices(items);
			var page = Application.Current?.MainPage;
			if (page == null || choices.Count == 0)
				return null;

			while (page.Navigation?.ModalStack?.LastOrDefault() is Page modal && modal != page)
				page = modal;

			var heading = string.IsNullOrEmpty(description) ? title : string.IsNullOrEmpty(title) ? description : $"{title}\n{description}";
			var result = await page.DisplayActionSheet(heading, L.T("Cancel"), null, choices.Select(x => x.Label).ToArray());

			return choices.FirstOrDefault(x => x.Label == result);
		}

		/// <summary>
		/// The items that can be picked, in order.
		/// </summary>
		public static List<ActionSheetItem> GetChoices(IEnumerable<ActionSheetItem> items)
		{
			return items?.Where(x => x != null && !x.IsDisabled).ToList() ?? new List<ActionSheetItem>();
		}
	}
}
