/*
 * Base for a polygon overlay whose appearance depends on a visibility mode, selection, filter
 * selection and a color. Each setter stores its value and then calls UpdateColors, which
 * subclasses implement to restyle the polygon.
 */
using Common.Overlay;
using Common.Utilities;

namespace Field.Models
{
    public abstract class DrawingPolygon
    {
        /// <summary>
        /// Starts as VisibleWhenSelected, the enum's first value; UpdateColors does not run for any
        /// initial field value until a setter is used.
        /// </summary>
        private Visibility _Visible;
        private bool _Selected;
        private uint _Color = CalbedexColors.ColorToUInt(CalbedexColors.CalbedexGreen);
        protected abstract void UpdateColors();

        public PolygonOverlayElement Polygon { get; protected set; }

        public enum Visibility
        {
            VisibleWhenSelected,
            AlwaysVisible,
            Hidden
        }

        public Visibility Visible
        {
            get { return _Visible; }
            set { _Visible = value; UpdateColors(); }
        }

        public bool Selected
        {
            get => _Selected;
            set { _Selected = value; UpdateColors(); }
        }

        public uint Color
        {
            get => _Color;
            set { _Color = value; UpdateColors(); }
        }

        private bool _SelectedInFilter;
        public bool SelectedInFilter
        {
            get => _SelectedInFilter;
            set { _SelectedInFilter= value; UpdateColors(); }
        }
    }
}
