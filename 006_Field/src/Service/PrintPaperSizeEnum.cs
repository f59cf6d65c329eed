/*
 * Five paper sizes with implicit values, A0 = 0 up to A4 = 4.
 */
using Newtonsoft.Json;

namespace Field.Service
{
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum PrintPaperSizeEnum
    {
        A0,
        A1,
        A2,
        A3,
        A4
    }
}
