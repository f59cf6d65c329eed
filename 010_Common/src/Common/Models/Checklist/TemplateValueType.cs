namespace Common.Models.Checklist
{
    /// <summary>
    /// The kind of value a checklist template item asks for. The values the server knows keep the
    /// server's numbers (TemplateValueTypeEnum), so a cast between the two is exact.
    /// </summary>
    public enum TemplateValueType
    {
        Undefined = 0,
        Text = 1,
        List = 2,
        RGY = 3,
        WorkDescription = 4,
        Heading = 5,
        Signature = 6,
        Integer = 7,
        Float = 8,
        Dynamic = 12,
        Conditional = 13,
        Date = 10,
        DateTime = 11,
        Person = 14,
        MultiSelectPerson = 15,
        Company = 16,
        MultiSelectList = 17,
        BIMProperty = 18,
        ControlPlanArea = 19,
        Weather = 20,
        RoomProperty = 21,
        Attachment = 22,
        SafetyCount = 23,
        HoldPoint = 24,
        HoldPointApproval = 25,
        Subheading = 26,
        SafetyIndex = 27,
        Calculation = 28,
        RG = 29,
        HoldPointConditional = 30,
        ZoneProperty = 31,
        DocumentAttribute = 100,
        InstructionList = 101,
        Photo = 102,
        CaseIDLinkDate = 103,
        CaseIDLinkNo = 104,
        ColorRGYPickerValue = 105,
        CheckBox = 106,
        SingleValue = 107,
        HoldPointList = 108,
        ProcessedCharacteristicList = 109,
        Header = 110,
        BimRoom = 111,
        Zone = 112,
        BimZone = 113,
        KeyLists = 114,
        SiteCompany = 115,
        SiteUserSameCompany = 116,
        SiteUserAll = 117
    }
}
