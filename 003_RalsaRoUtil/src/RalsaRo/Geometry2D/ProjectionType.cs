namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// The projection a tile matrix set is laid out in.
	/// </summary>
	public enum ProjectionType
	{
		/// <summary>
		/// Spherical (web) mercator, in metres.
		/// </summary>
		Mercator = 1,
		/// <summary>
		/// Transverse mercator zones, in metres.
		/// </summary>
		UTM,
		/// <summary>
		/// Longitude and latitude in degrees.
		/// </summary>
		LongLat
	}
}
