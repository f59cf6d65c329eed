namespace Common.Models
{
    /// <summary>
    /// The product whose items (projects, apartments) a user is listed for.
    /// </summary>
    public enum ProductTypeEnum
    {
        Field
    }
}
