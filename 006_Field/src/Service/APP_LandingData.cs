using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Represents app landing data.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_LandingData
	{
		#region Fields
		/// <summary>
		/// Gets or sets the control plans.
		/// </summary>
		/// <value>The control plans.</value>
		public List<APP_ControlPlan> ControlPlans { get; set; }
		/// <summary>
		/// Gets or sets the control plan item ID's.
		/// </summary>
		/// <value>The control plan item ID's.</value>
		public List<ControlPlanItemIDsTuple> ControlPlanItemIDs { get; set; }
		/// <summary>
		/// Gets or sets the files.
		/// </summary>
		/// <value>The files.</value>
		public List<APP_FileStoreFile> Files { get; set; }
		/// <summary>
		/// Gets or sets the properties.
		/// </summary>
		/// <value>The properties.</value>
		public List<APP_PropertyGroup> Properties { get; set; }
		/// <summary>
		/// Gets or sets the D rofus URL.
		/// </summary>
		/// <value>The D rofus URL.</value>
		public string DRofusURL { get; set; }
        /// <summary>
        /// Gets or sets the task count.
        /// </summary>
        /// <value>The task count.</value>
		public int TaskCount { get; set; }
        /// <summary>
        /// Gets or sets the checklist count.
        /// </summary>
        /// <value>The checklist count.</value>
		public int ChecklistCount { get; set; }
        /// <summary>
        /// Gets or sets the checklist completed count.
        /// </summary>
        /// <value>The checklist completed count.</value>
		public int ChecklistCompletedCount { get; set; }
        /// <summary>
        /// Gets or sets the location2.
        /// </summary>
        /// <value>The location2.</value>
		public APP_ViewLocation Location2 { get; set; }
        /// <summary>
        /// Gets or sets the zoom bounding box minimum x.
        /// </summary>
        /// <value>The zoom bounding box minimum x.</value>
        public double? ZoomBoundingBoxMinX { get; set; }
        /// <summary>
        /// Gets or sets the zoom bounding box minimum y.
        /// </summary>
        /// <value>The zoom bounding box minimum y.</value>
        public double? ZoomBoundingBoxMinY { get; set; }
        /// <summary>
        /// Gets or sets the zoom bounding box max x.
        /// </summary>
        /// <value>The zoom bounding box max x.</value>
        public double? ZoomBoundingBoxMaxX { get; set; }
        /// <summary>
        /// Gets or sets the zoom bounding box max y.
        /// </summary>
        /// <value>The zoom bounding box max y.</value>
        public double? ZoomBoundingBoxMaxY { get; set; }
		#endregion
	}
}
