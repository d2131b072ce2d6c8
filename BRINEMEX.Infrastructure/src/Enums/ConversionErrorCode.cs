using System;

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// [AMP File Convert Error Code]
    /// </summary>
    public enum ConversionErrorCode : short
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        /// <summary>
        /// Success
        /// </summary>
        Success = 0,

        /// <summary>
        /// Data File
        /// </summary>
        InfoPartialOnly = 1,

        /// <summary>
        /// File Is Not Valid [Deactivated]
        /// </summary>
        Deactivated = -1,

        /// <summary>
        /// File Is Not Valid [FileNotFound]
        /// </summary>
        FileNotFound = -2,

        /// <summary>
        /// File Is Not Valid [CannotReadFile]
        /// </summary>
        FileNotLoaded = CannotReadFile,
        CannotReadFile = -3,

        /// <summary>
        /// File Is Not Valid [ErrNotSupported]
        /// </summary>
        ErrorInvalidSourceType = ErrNotSupported,
        ErrNotSupported = -4,
        FileTypeNotSupported = ErrNotSupported,
        NotSupported = ErrNotSupported,
        Operation_is_not_supported = ErrNotSupported,
        TypeNotSupported = ErrNotSupported,
        UnknownFileType = ErrNotSupported,
        UnsupportedConversion = ErrNotSupported,
        UnsupportedFileFormat = ErrNotSupported,
        UnsupportedFormat = ErrNotSupported,
        UnsupportedImport = ErrNotSupported,

        /// <summary>
        /// File Is Not Valid [ErrFileSignatureMismatch]
        /// </summary>
        ErrFileSignatureMismatch = -5,

        /// <summary>
        /// File Is Not Valid [ErrTaxYearMismatch]
        /// </summary>
        TaxYearMismatched = ErrTaxYearMismatch,
        ErrTaxYearMismatch = -6,
        UnsupportedTaxYear = ErrTaxYearMismatch,

        /// <summary>
        /// File Is Not Valid [ErrInvalidCallingSequence] (Code Problem – file not open. [api_convert_file_to_NewTax_File])
        /// </summary>
        ErrInvalidCallingSequence = -7,

        /// <summary>
        /// File Is Not Valid [ErrCannotCreateTempFile]
        /// </summary>
        ErrCannotCreateTempFile = -8,

        /// <summary>
        /// File Is Not Valid [ErrInternalResource]
        /// </summary>
        Resource_was_not_found = ErrInternalResource,
        ErrInternalResource = -9,

        /// <summary>
        /// File Is Not Valid [ErrNotAllowed]
        /// </summary>
        ErrNotAllowed = -10,

        /// <summary>
        /// File Is Not Valid [ErrFileIsTax]
        /// </summary>
        ErrFileIsTax = -11,

        /// <summary>
        /// File Is Not Valid [ErrFileIsPDF]
        /// </summary>
        ErrFileIsPDF = -12,

        /// <summary>
        /// File Is Not Valid [ErrPasswordRequired]
        /// </summary>
        ErrPasswordRequired = -13,
        EncryptedDataFound = ErrPasswordRequired,

        /// <summary>
        /// File Is Not Valid [ErrPasswordInvalid]
        /// </summary>
        ErrPasswordInvalid = -14,

        /// <summary>
        /// File Is Not Valid [ErrFamilySelectionRequired]
        /// </summary>
        ErrFamilySelectionRequired = -15,

        /// <summary>
        /// File Is Not Valid [ErrFamilySelectionInvalid]
        /// </summary>
        ErrFamilySelectionInvalid = -16,

        /// <summary>
        /// File Is Not Valid [ErrCOM]
        /// </summary>
        ErrCOM = -17,
        // Names the other parts use that this list lacked (new values).
        API_UFXWIN_Library_not_found = -18,
        Cant_convert_file = -19,
        ConversionError = -20,
        ConversionWarning = -21,
        ErrorConvert = -22,
        ExecutableFile = -23,
        GeneralException = -24,
        IncorrectValueType = -25,
        InvalidFileFormat = -26,
        InvalidImportInput = -27,
        MappingNotSupported = -28,
        NoDataProduced = -29,
        Obfuscated = -30,
        ParserInternalError = -31,
        PartialImporterNotSupported = -33,
        PluginInvalidPath = -34,
        ProviderIsNotSupported = -35,
        ProviderNotSupported = ProviderIsNotSupported,
        TransformationError = -36,
        Unexpected = -37,
        WrongData = -38,
    }
}
