namespace Common.Models
{
    /// <summary>
    /// A traffic-light answer: red, yellow or green; None when not answered.
    /// </summary>
    public enum ColorRGY
    {
        None,
        Red,
        Yellow,
        Green
    }
}
