namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Values are grouped by hundreds/tens: numeric 10-40, lists 50s, text 100s, non-input 200s.
    /// </summary>
    public enum InputType : byte
    {
        None = 0,

        Check = 1,

        Currency = 10,
        Integer = 20,
        Float = 30,
        Percent = 31,
        Date = 40,

        // Drop Downs by type
        Select = 50,

        NestedSelect = 51,
        Radio = 52,

        // Text types
        Text = 100,

        MultiText = 101,
        MaskedText = 102,
        TextPostal = 103,
        TextSin = 104,
        TextPhone = 105,
        TextEmail = 106,
        TextUrl = 107,
        TextPath = 108,

        Label = 200,
        Help = 201,
        Box = 202,
        Command = 210,
        Repeat = 211,
        Jurisdiction = 212,
        Federal = 213,

        // THIS IS A ESCAPE, USE WITH THE CAUTION
        Submit = 220,
    }
}
