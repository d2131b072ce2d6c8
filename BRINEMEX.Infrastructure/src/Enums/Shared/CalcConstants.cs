using System;
using System.Linq;

namespace BRINEMEX.Infrastructure.Enums.Shared
{
    #region CALC

    /// <summary>
    /// Where a calculation form is used.
    /// </summary>
    public enum FormType : byte
    {
        None,

        Federal,
        Quebec,
        InternalOnly,
        EfileOnly,
        PdfOnly,
    }

    #endregion;


    

    //CalcEnumFunctions.cs   Define migrated & obsolete data value types for Calcs.dll exchange.
    public enum CalcValType : byte
    {
        /// <summary>
        /// Aliases share codes, so names of equal value cannot be told apart; these codes differ
        /// from FieldType above 7.
        /// </summary>
        NA = 0,
        Boolean = 1,    Bool = 1,
        Date = 2,
        Currency = 3,   Decimal = 3,
        Float = 4,      Double = 4,
        Integer = 5,    Int = 5,
        Enum = 6,       UShort = 6,
        String = 7,

        Byte = 20,
        SByte = 21,
        Short = 22,
        UInt = 23,
        Long = 24,
        ULong = 25,
        Char = 27,
        Object = 28,
        FieldArray = 50,
    }

    // Sourced from : ksrc/AmpPkg/KX20/ksrc/CalcExchange.h
    public enum CalcValueCode : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        // [NonSerialized] keeps those out of the DataContract XML of the return data, which
        // writes the first member declared for a value.
        /// <summary>
        /// Value codes of the calculation engine exchange; numbers must match the engine.
        /// </summary>
        [System.NonSerialized] Unknown = NA,
        NA = 0,
        [System.NonSerialized] Dollar = Dollars,
        Dollars = 1,
        Cents = 2,
        String = 3,
        RegularText = String,
        [System.NonSerialized] Bool = Tick,
        Tick = 4,
        Token = 5,
        Integer = 6,
        [System.NonSerialized] Dollar64 = Dollars64,
        Dollars64 = 7,
        MoneyAmounts = Dollars64,
        Cents64 = 8,
        EnumToken = 9,
        SPLIT_STRINT_TOKENS = EnumToken,
        EnumTokenNisa = 10,
        SPLIT_NISA_ENUM_TOKENS = EnumTokenNisa,
        PageNewline = 11,
        NewLine = PageNewline,
        PageFormFeed = 12,
        FormFeed = PageFormFeed,
        EfileOnly = 13,
        Efileonly = EfileOnly,
        [System.NonSerialized] Table = TableField,
        TableField = 14,
        [System.NonSerialized] Para = Paragraph,
        Paragraph = 15,         //String Value Paragraphs, might use a 31 char keyword.
        Integer32 = 16,         //NTCP 34 bit enum
        // Names the other parts use that this list lacked (new values).
        C_Value = 17,
        C_Value_Nisa = 18,
        Continuing = 19,
        DoNothingIfNull = 20,
        Numeric = 22,
        Table_Start = 24,
    }

    /// <summary>
    /// Failure codes use the 0x80004000 range, 1 means an exception was thrown, 0 means success.
    /// </summary>
    public static class CalcReturnCode
    {
        public const uint Calc_Succed              = 0;
        public const uint Calc_Throw_Exception     = 1;
        public const uint Calc_Cannot_Open_Keyword_File = 0x80004001;
        public const uint Calc_Cannot_Init_Sys_File= 0x80004002;
        public const uint Calc_Cannot_ConvertT_XML_To_Kw = 0x80004003;
        public const uint Calc_Process_Error       = 0x80004004;
        public const uint Calc_Cannot_Load_Calcs_Dll = 0x80004005;
        public const uint Calc_Print_Queue_Empty   = 0x80004006;
        public const uint Calc_No_Result_Map_File  = 0x80004007;
    }
}
