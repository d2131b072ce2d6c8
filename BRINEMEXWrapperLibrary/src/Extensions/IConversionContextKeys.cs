namespace BRINEMEXWrapperLibrary.Extensions
{
    /// <summary>
    /// Keys of a conversion context's tax type and year: the names ConversionContext reads back
    /// into an import context.
    /// </summary>
    public static class IConversionContextKeys
    {
        public const string TaxType = "TaxType";
        public const string TaxYear = "TaxYear";
    }
}
