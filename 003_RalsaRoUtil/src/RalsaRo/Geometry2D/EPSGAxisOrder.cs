namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// The axis order an EPSG coordinate system states for its coordinates. NorthEast and
	/// SouthWest list northing first, so their X and Y are swapped against the east-first orders.
	/// </summary>
	public enum EPSGAxisOrder
	{
		EastNorth,
		NorthEast,
		WestSouth,
		SouthWest,
		GeocentricXY
	}
}
