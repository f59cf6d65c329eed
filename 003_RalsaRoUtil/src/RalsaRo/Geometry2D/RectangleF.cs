namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// A rectangle in single precision: its top-left corner and its size.
	/// </summary>
	public struct RectangleF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public RectangleF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
