namespace Field.ViewModels
{

    /// <summary>
	/// Describes mode of logic. When describes if user should be allowed to select or deselect location.
	/// </summary>
	public enum Mode
    {
        /// <summary>
        /// ViewRegistrations is 0 and the default. The others are implicit, 1 to 4, in list order.
        /// </summary>
        ViewRegistrations = 0,
        ViewLocation,
        SelectLocation,
        FreeBim,
        ScreenCapture
    }
}
