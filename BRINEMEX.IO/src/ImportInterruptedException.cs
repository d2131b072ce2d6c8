using System;
using System.Security.Permissions;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO
{
    /// <summary>
    /// An exception class that encapulates an interrupted import.
    /// </summary>
    [Serializable]
    public class ImportInterruptedException : ConversionException
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <returns>A new instance of the class.</returns>
        public ImportInterruptedException(ConversionErrorCode errorCode, IImportContext context)
            : base(errorCode)
        {
            Context = context?.Clone();
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <returns>A new instance of the class.</returns>
        public ImportInterruptedException(ConversionErrorCode errorCode, IImportContext context, Exception innerException)
            : base(errorCode, innerException)
        {
            Context = context?.Clone();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The context the exception was raised in.
        /// </summary>
        public IImportContext Context { get; private set; }
        #endregion
    }
}
