/*
 * Atlas identifiers; DC2 is the only member, with value zero.
 */
namespace Common.Droid.VKRenderer
{
    public enum AtlasIdentifier
    {
        DC2
    }
}
