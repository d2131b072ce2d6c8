using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.IO
{
    [Serializable]
    public class ConversionException : Exception
    {
        #region Constructors
        /// <summary>
        /// The primary constructor for the exception.
        /// </summary>
        /// <param name="errorCode">The numerical value for the exception encountered.</param>
        public ConversionException(ConversionErrorCode errorCode)
            : base(string.Format("{0}", (int)errorCode))
        {
            ErrorCode = errorCode;
            ConversionCore.TraceException(errorCode);
        }

        /// <summary>
        /// Creates a new exception.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="innerException">The inner exception, if any.</param>
        public ConversionException(ConversionErrorCode errorCode, Exception innerException)
            : base(string.Format("{0}", (int)errorCode), innerException)
        {
            ErrorCode = errorCode;
            ConversionCore.TraceException(errorCode);
        }

        /// <summary>
        /// Creates a new exception.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="message">The custom message.</param>
        /// <remarks>Note that this constructor only traces the message to Verbose.</remarks>
        public ConversionException(ConversionErrorCode errorCode, string message)
            : this(errorCode)
        {
            ConversionCore.TraceVerboseMessage(message);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The error code.
        /// </summary>
        public ConversionErrorCode ErrorCode { get; private set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Sets the error code on the serialization input.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("ErrorCode", ErrorCode);

            base.GetObjectData(info, context);
        }
        #endregion
        
        #region Statics
        /// <summary>
        /// Encapsulates creating and throwing a new exception.
        /// </summary>
        /// <param name="errorCode">The exception.</param>
        /// <param name="inner">The inner exception.</param>
        public static void ThrowHelper(ConversionErrorCode errorCode, Exception inner = null)
        {
            if (inner != null)
            {
                System.Diagnostics.Trace.WriteLine(inner.ToString());
            }
            throw new ConversionException(errorCode, inner);
        }
        #endregion
    }
}
