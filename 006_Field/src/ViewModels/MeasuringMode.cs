namespace Field.ViewModels
{
    /// <summary>
    /// Mode describes what state measure mode is.
    /// </summary>
    public enum MeasuringMode
    {
        /// <summary>
        /// Starts at 1, so default(MeasuringMode) is 0 and matches no mode. AxisMeasureCut is 2 and
        /// FreeMeasure is 3.
        /// </summary>
        AxisMeasure = 1,
        AxisMeasureCut,
        FreeMeasure
    }
}
