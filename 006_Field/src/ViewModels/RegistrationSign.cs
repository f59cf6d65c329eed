/*
 * Holds a 2D position, text and two colour values for a registration sign.
 */
using RalsaRo.Geometry2D;

namespace Field.ViewModels
{
	public class RegistrationSign
	{
		public Double2 Position { get; set; }
		public string Text { get; set; }
		public uint Color { get; set; }
		public uint BorderColor { get; set; }
	}
}
