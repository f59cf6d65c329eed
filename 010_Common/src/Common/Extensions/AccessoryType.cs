namespace Common.Extensions
{
    /// <summary>
    /// What a list row shows at its right edge.
    /// </summary>
    public enum AccessoryType
    {
        None,
        Checkmark,
        CheckmarkFilled,
        CheckmarkEmpty,
        DisclosureIndicator,
        DisclosureButton,
        DetailDisclosure,
        DetailButton,
        Chevron,
        RsChevronOpen,
        RsChevronClosed,
        Plus,
        Badge,
        Custom,
        More,
    }
}
