/*
 * Form entries for property tasks on a location. The BIM, zone and room variants add nothing to
 * the base, and the base only adds a property definition field to the navigation entry.
 */
using Common.Controls;
using Common.Controls.Form;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Service;

namespace Field.Views
{
	public class BIMPropertyTaskEntry : LocationPropertyTaskEntry
	{
		#region Constructors

		public BIMPropertyTaskEntry()
		{
		}

		#endregion
	}

	public class ZonePropertyTaskEntry : LocationPropertyTaskEntry
	{
		#region Constructors

		public ZonePropertyTaskEntry()
		{
		}

		#endregion
	}

	public class RoomPropertyTaskEntry : LocationPropertyTaskEntry
	{
		#region Constructors

		public RoomPropertyTaskEntry()
		{
		}

		#endregion
	}

	public class LocationPropertyTaskEntry : NavigateFormEntry
	{
		public ViewPropertyDefinition PropertyDefinition;
	}
}
