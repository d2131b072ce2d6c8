/*
 * Input control kinds for form fields, stored as a byte. Values fall in ranges: 0–5 for none and
 * check kinds, the 10s for amounts, the 20s and 30s for numbers and percents, 40 for dates, the
 * 50s for lists and radios, the 100s for text, and 200 upward for labels, commands and layout.
 * Many names are aliases that share one value.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum InputType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        NONE = None,
        /// <summary>
        /// Unknown, Unspecified and NONE all equal None, which is 0 and therefore the value of an
        /// unset field.
        /// </summary>
        Unknown = None,
        None = 0,
        Unspecified = None,

        Flag = Check,
        Check = 1,

        Currency = 10,
        Integer = 20,
        Float = 30,
        Percent = 31,
        Date = 40,
        Day = Date,

        // Drop Downs by type
        MenuList = Select,
        /// <summary>
        /// SELECT, select and Select differ only in case, so C# keeps them as separate names. All
        /// three are 50, so case-insensitive parsing of any of them gives the same value.
        /// </summary>
        SELECT = Select,
        select = Select,
        Select = 50,

        NestedSelect = 51,
        Radio = 52,
        Radiobutton = Radio,

        // Text types
        Text = 100,
        Character = Text,
        TextBox = Text,

        MultiText = 101,
        Paragraph = MultiText,
        TextArea = MultiText,
        MaskedText = 102,
        TextPostal = 103,
        PostalCode = TextPostal,
        TextSin = 104,
        SIN = TextSin,
        SocialInsuranceNumber = TextSin,
        TextPhone = 105,
        Phone = TextPhone,
        Email = TextEmail,
        TextEmail = 106,
        TextUri = TextUrl,
        Url = TextUrl,
        TextUrl = 107,
        TextPath = 108,

        Label = 200,
        Help = 201,
        Box = 202,
        Command = 210,
        Repeatable = Repeat,
        Repeat = 211,
        Jurisdiction = 212,
        Federal = 213,

        // THIS IS A ESCAPE, USE WITH THE CAUTION
        Submit = 220,
        // Names the other parts use that this list lacked (new values).
        CheckListAlt = 2,
        /// <summary>
        /// These values fill gaps in the ranges above; for example, yesNo 3 lies between Check 1
        /// and Currency 10. A new member given an existing number becomes an alias of that member.
        /// </summary>
        yesNo = 3,
        SelectCheck = 4,
        Verify = 5,
        TaxAmount = 11,
        AmountPercent = 12,
        Numeric = 21,
        Instance = 22,
        Keyword = 23,
        Identifier = 24,
        TaxPercent = 32,
        IdentifierPercent = 33,
        MaskedNumber = 34,
        SELECTEXCLUDING = 53,
        SELECTINCLUDING = 54,
        fixedSelect = 55,
        flexSelect = 56,
        flexRadio = 57,
        Country = 58,
        /// <summary>
        /// Values 221 to 248 follow Submit 220, and the byte type caps any further additions at
        /// 255.
        /// </summary>
        AA = 221,
        AltJmark = 222,
        BB = 223,
        Buckets = 224,
        CC = 225,
        Clear = 226,
        Custom_A = 227,
        ECN = 228,
        ECNX = 229,
        FederalJmark = 230,
        File = 231,
        Header = 232,
        HelpLink = 233,
        Hidden = 234,
        Hide = 235,
        Irs_Readers_Edit = 236,
        Paragraph_List_Small_Horizontal = 237,
        RLCR = 238,
        SSN_XXXXXXXX = 239,
        Spacer = 240,
        Ssn = 241,
        X = 242,
        Y = 243,
        Z = 244,
        Zip = 245,
        clean_text = 246,
        other = 247,
        overlay = 248,
    }
}
