namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Print and render options; starts at 1, so 0 is no option.
    /// </summary>
    public enum ReturnOptions : byte
    {
        ShowColors = 1,
        QuebecDest,
        DemoWatermark,
        GenerateSVG,
        GenerateXAML,
        FilterFederalPages,
        FilterQuebecPages,
        FilterAlbertaPages,
        Online,
        FilterPDFCO17,
        FilterPDFCO17Annex,
        FilterEfileForm,
        /// <summary>
        /// Name spelled EmbdeddedImage; renaming breaks references to it.
        /// </summary>
        EmbdeddedImage,
        Onvio,
        EmptyMarkupPrint,
        EmptyMarkupScreen,
        FilterClientCopyPages,
        DirectPrint,
        PdfPassword,
        CustomClientCopy,
        CustomOfficeCopy,
        CustomOtherCopy,
        SnapshotFederal,
        SnapshotQuebec,
        ForceFrench,
        ForceEnglish,
        ForceLangPerKw,
        PdfUA,
    }
}
