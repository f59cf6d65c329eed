/*
 * A plain pair of a string key and a string value.
 */
namespace Common.Models.Checklist
{
    public class KeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
