using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Drawing markup.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DrawingMarkup
	{
		#region Fields
		/// <summary>
		/// Gets or sets the type of the shape.
		/// </summary>
		/// <value>The type of the shape.</value>
		public BuildMarkupShapeTypeEnum ShapeType { get; set; }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color in 0xAARRGGBB format.</value>
		public uint Color { get; set; }
        /// <summary>
        /// Gets or sets the coordinates in [U1, V1, U2, V2, ... ] format.
        /// </summary>
        /// <value>The coordinates.</value>
        public List<double> Coordinates { get; set; }
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
		public string Label { get; set; }
        /// <summary>
        /// Gets or sets the label position in u-coordinates.
        /// </summary>
        /// <value>The label position u.</value>
		public double? LabelPositionU { get; set; }
        /// <summary>
        /// Gets or sets the label position in v-coordinates.
        /// </summary>
        /// <value>The label position v.</value>
		public double? LabelPositionV { get; set; }
		/// <summary>
		/// Gets or sets the label attachment position in u-coordinates.
		/// </summary>
		/// <value>The label attachment position u.</value>
		public double? LabelAttachmentPositionU { get; set; }
		/// <summary>
		/// Gets or sets the label attachment position in v-coordinates.
		/// </summary>
		/// <value>The label attachment position v.</value>
		public double? LabelAttachmentPositionV { get; set; }
        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font in pixel.</value>
		public double? FontSize { get; set; }
        /// <summary>
        /// Gets or sets the line thickness.
        /// </summary>
        /// <value>The line thickness in pixel.</value>
		public double? LineThickness { get; set; }
        /// <summary>
        /// Gets or sets the length of the arrow head line.
        /// </summary>
        /// <value>The length of the arrow head line.</value>
		public double? ArrowHeadLength { get; set; }
        /// <summary>
        /// Gets or sets the mesurement offset vector x component.
        /// </summary>
        /// <value>The X.</value>
		public double? MeasurementOffsetVecX { get; set; }
        /// <summary>
        /// Gets or sets the mesurement offset vector y component.
        /// </summary>
        /// <value>The Y.</value>
		public double? MeasurementOffsetVecY { get; set; }
		#endregion
	}
}
