// Stands in for Xamarin.Forms.ExportCellAttribute of Xamarin.Forms.Platform.Android: registers a cell renderer for an element type.
using System;

namespace Xamarin.Forms
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportCellAttribute : HandlerAttribute
	{
		public ExportCellAttribute (Type handler, Type target)
			: base (handler, target)
		{
		}
	}
}
