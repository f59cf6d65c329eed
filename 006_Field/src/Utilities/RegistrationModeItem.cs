/*
 * Pairs a registration mode with the label text shown for it.
 */
using Field.Models;
namespace Field.Utilities
{
	public class RegistrationModeItem
	{
		public RegistrationMode Mode;
		public string Label;
		public RegistrationModeItem(RegistrationMode mode, string label)
		{
			Mode = mode;
			Label = label;
		}
	}
}
