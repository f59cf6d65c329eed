using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A page's content with bottom sheets stacked over it. <see cref="Push"/> opens a sheet on top,
	/// <see cref="Pop"/> closes the topmost; a tap beside a sheet that closes on background taps
	/// closes it too.
	/// </summary>
	public class BottomSheetLayout : Grid
	{
		public static readonly BindableProperty PageContentProperty =
			BindableProperty.Create(nameof(PageContent), typeof(View), typeof(BottomSheetLayout), null,
				propertyChanged: (b, o, n) => ((BottomSheetLayout)b).OnPageContentChanged((View)o, (View)n));

		readonly List<BottomSheet> Sheets = new List<BottomSheet>();
		readonly BoxView Background;

		public View PageContent
		{
			get { return (View)GetValue(PageContentProperty); }
			set { SetValue(PageContentProperty, value); }
		}

		/// <summary>
		/// The open sheets, the topmost last.
		/// </summary>
		public IReadOnlyList<BottomSheet> BottomSheets
		{
			get { return Sheets; }
		}

		public BottomSheetLayout()
		{
			RowSpacing = 0;
			ColumnSpacing = 0;
			Background = new BoxView { Color = Color.Transparent, IsVisible = false };
			Background.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => await Pop()) });
			Children.Add(Background);
		}

		void OnPageContentChanged(View oldContent, View newContent)
		{
			if (oldContent != null)
				Children.Remove(oldContent);
			if (newContent != null)
				Children.Insert(0, newContent);
		}

		public bool Contains(BottomSheet sheet)
		{
			return sheet != null && Sheets.Contains(sheet);
		}

		/// <summary>
		/// Opens the sheet over the others; a sheet already open stays where it is.
		/// </summary>
		public async Task Push(BottomSheet sheet)
		{
			if (sheet == null || Sheets.Contains(sheet))
				return;

			Sheets.Add(sheet);
			if (sheet.ContainerHeight <= 0)
				sheet.ContainerHeight = Height;
			Children.Add(sheet);
			UpdateBackground();
			await sheet.Open();
		}

		/// <summary>
		/// Closes and removes the topmost sheet.
		/// </summary>
		public async Task Pop()
		{
			var sheet = Sheets.LastOrDefault();
			if (sheet == null)
				return;

			Sheets.Remove(sheet);
			UpdateBackground();
			await sheet.Close();
			Children.Remove(sheet);
		}

		/// <summary>
		/// Starts closing the topmost sheet; false when there is none (so the back button goes on).
		/// </summary>
		public bool PopTopmostBottomSheet()
		{
			if (Sheets.Count == 0)
				return false;
			_ = Pop();
			return true;
		}

		void UpdateBackground()
		{
			var top = Sheets.LastOrDefault();
			Background.IsVisible = top != null && top.CloseOnBackgroundClicked;
			if (Background.IsVisible)
			{
				Children.Remove(Background);
				Children.Insert(Children.IndexOf(top), Background);
			}
		}
	}
}
