/*
 * Options for producing a return, numbered from ShowColors 1, with uppercase names aliasing the
 * same values. Values are sequential, not separate bits, so combining two with OR gives another
 * member: ShowColors 1 | QuebecDest 2 equals DemoWatermark 3.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum ReturnOptions : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        ShowColors = 1,
        COLORSAMPLES = ShowColors,
        /// <summary>
        /// Implicit values continue from the member just before, so QuebecDest is 2 and
        /// GenerateSVG, after DemoWatermark 3, is 4.
        /// </summary>
        QuebecDest,
        QUEBECDEST = QuebecDest,
        DEMO = DemoWatermark,
        /// <summary>
        /// An explicit value like this one restarts counting for the implicit members after it, so
        /// inserting a member above it does not shift them.
        /// </summary>
        DemoWatermark = 3,
        GenerateSVG,
        XAMLMARKUP = GenerateXAML,
        GenerateXAML = 5,
        FilterFederalPages,
        FEDERALFORMSFILTER = FilterFederalPages,
        FilterQuebecPages,
        QUEBECFORMSFILTER = FilterQuebecPages,
        ALBERTAFORMSFILTER = FilterAlbertaPages,
        FilterAlbertaPages = 8,
        Online,
        ONLINE = Online,
        FilterPDFCO17,
        CO17FORMSFILTER = FilterPDFCO17,
        CO17ANNEXFORMSFILTER = FilterPDFCO17Annex,
        FilterPDFCO17Annex = 11,
        EFILEOUTPUTFILTER = FilterEfileForm,
        FilterEfileForm = 12,
        EMBEDDEDIMAGE = EmbdeddedImage,
        EmbdeddedImage = 13,
        Onvio,
        ONVIO = Onvio,
        EmptyMarkupPrint,
        EMPTYMARKUPPRINT = EmptyMarkupPrint,
        EMPTYMARKUPSCREEN = EmptyMarkupScreen,
        EmptyMarkupScreen = 16,
        FilterClientCopyPages,
        CLIENTCOPYLAYOUT = FilterClientCopyPages,
        /// <summary>
        /// DirectPrint through PdfUA have no explicit values, running from 18 to 28, so inserting a
        /// member here would shift every later one.
        /// </summary>
        DirectPrint,
        PdfPassword,
        CustomClientCopy,
        CustomOfficeCopy,
        CustomOtherCopy,
        SnapshotFederal,
        SNAPSHOTPDF_FEDERAL = SnapshotFederal,
        SnapshotQuebec,
        SNAPSHOTPDF_QUEBEC = SnapshotQuebec,
        ForceFrench,
        ForceEnglish,
        ForceLangPerKw,
        PdfUA,
        // Names the other parts use that this list lacked (new values).
        EFILE = 29,
        EFILE2 = 30,
        LockPDF = 31,
        Unlimited = 32,
    }
}
