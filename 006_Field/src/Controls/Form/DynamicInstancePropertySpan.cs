/*
 * A plain data holder that pairs a name and a value, each stored with its own integer pair.
 */
namespace Field.Controls.Form
{
    public class DynamicInstancePropertySpan
    {
        public (int, int) NameIndices { get; set; }
        public (int, int) ValueIndices { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
