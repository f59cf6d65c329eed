namespace Field.ViewModels
{
	/// <summary>
	/// Undefined is 0 and the default; the other statuses are explicit, 1 to 4.
	/// </summary>
	public enum LatestViewDrawingStatus
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// DrawingDeleted
		/// </summary>
		DrawingDeleted = 1,
		/// <summary>
		/// NewBimDrawing
		/// </summary>
		NewBimDrawing = 2,
		/// <summary>
		/// NewBimDrawingInformation
		/// </summary>
		NewBimDrawingInformation = 3,
		/// <summary>
		/// NewFileStoreDrawing
		/// </summary>
		NewFileStoreDrawing = 4
	}
}
