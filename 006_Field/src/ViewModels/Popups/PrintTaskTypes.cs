namespace Field.ViewModels.Popups
{
    /// <summary>
    /// Indicates the state of the print task
    /// </summary>
    public enum PrintTaskTypes
    {
        /// <summary>
        /// Printing a single output in details for one object
        /// </summary>
        SingleReport,

        /// <summary>
        /// Printing a single page to be used by a site worker
        /// </summary>
        WorkerReport,

        /// <summary>
        /// Printing a zone overview drawing
        /// </summary>
        OverviewDrawing,

        /// <summary>
        /// Printing a 3 page statusreport, which contains information about status of an element
        /// </summary>
        StatusReport
    }
}
