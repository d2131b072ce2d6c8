using System;

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// [AMP File Convert Error Code]
    /// </summary>
    public enum ConversionErrorCode : short
    {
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
        CannotReadFile = -3,

        /// <summary>
        /// File Is Not Valid [ErrNotSupported]
        /// </summary>
        ErrNotSupported = -4,

        /// <summary>
        /// File Is Not Valid [ErrFileSignatureMismatch]
        /// </summary>
        ErrFileSignatureMismatch = -5,

        /// <summary>
        /// File Is Not Valid [ErrTaxYearMismatch]
        /// </summary>
        ErrTaxYearMismatch = -6,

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
        ErrCOM = -17
    }
}
