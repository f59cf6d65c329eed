namespace Field.Service
{
    /// <summary>
    /// The server's code for where a task is placed, sent as the location's LocationTypeID.
    /// 0 is no code: LocationUtilities reads it (and any other unknown value) as UNKNOWN.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_TaskLocationType
    {
        E_2D = 1,
        E_2D3D,
        FILE,
        MAP
    }
}
