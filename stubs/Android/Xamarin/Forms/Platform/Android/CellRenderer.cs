// Stands in for Xamarin.Forms.Platform.Android.CellRenderer: makes the native view of a Forms cell and follows the
// cell's property changes.
using System;
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
	public class CellRenderer : IRegisterable
	{
		public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached ("Renderer", typeof (CellRenderer), typeof (Cell), null);

		EventHandler onForceUpdateSizeRequested;
		PropertyChangedEventHandler onPropertyChanged;

		protected Cell Cell { get; set; }

		/// <summary>
		/// Unlike the real GetCell, this never wires the cell's ForceUpdateSizeRequested event.
		/// </summary>
		public AView GetCell (Cell item, AView convertView, AViewGroup parent, Context context)
		{
			if (Cell != null && onPropertyChanged != null)
				Cell.PropertyChanged -= onPropertyChanged;
			Cell = item;
			item.SetValue (RendererProperty, this);
			var view = GetCellCore (item, convertView, parent, context);
			onPropertyChanged = (sender, e) => OnCellPropertyChanged (sender, e);
			item.PropertyChanged += onPropertyChanged;
			return view;
		}

		protected virtual AView GetCellCore (Cell item, AView convertView, AViewGroup parent, Context context)
		{
			return convertView ?? new AView (context);
		}

		protected virtual void OnCellPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
		}

		internal static CellRenderer GetRenderer (BindableObject cell) => (CellRenderer) cell.GetValue (RendererProperty);
	}
}
