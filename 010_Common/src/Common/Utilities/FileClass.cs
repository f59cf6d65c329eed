namespace Common.Utilities
{
    /// <summary>
    /// The broad class of a file, which decides how it is shown (gallery, PDF viewer, ...).
    /// </summary>
    public enum FileClass
    {
        Unknown = 0,
        Image = 1,
        image = Image,
        Picture = Image,
        Video = 2,
        PDF = 3,
        Document = 4,
        document = Document,
    }
}
