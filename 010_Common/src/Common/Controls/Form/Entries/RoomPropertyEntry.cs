using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A read-only row showing a property of the room a registration is placed in.
	/// </summary>
	public class RoomPropertyEntry : LabelFormEntry
	{
		public RoomPropertyEntry()
		{
		}

		public RoomPropertyEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
