using BIMProxy;

namespace Common.BimEngine
{
    /// <summary>
    /// A saved filter as the 3D viewer lists it; Type is the kind of group it was loaded under.
    /// </summary>
    public class ElementFilter3D
    {
        public ViewElementFilter Filter { get; set; }
        public int Type { get; set; }

        public int ID => Filter?.ID ?? 0;
        public int Revision => Filter?.Revision ?? 0;
        public string Name => Filter?.Name;
        public string Descriptor => Filter?.Descriptor;
    }
}
