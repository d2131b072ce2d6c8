/*
 * Signals that a named data heal operation was cancelled, and keeps that label in DataHealLabel.
 * Both constructors format the message from the label, store the label, then write the finished
 * Message to the verbose trace of ConversionCore.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BRINEMEX.IO
{
    [Serializable]
    public class CancelDataHealException : Exception
    {
        #region Constructors

        public CancelDataHealException(string label)
            : base(_BuildMessage(label))
        {
            DataHealLabel = label;

            // The base constructor has already set Message at this point, so the trace gets the
            // formatted text.
            ConversionCore.TraceVerboseMessage(Message);
        }
        public CancelDataHealException(string label, Exception inner)
            : base(_BuildMessage(label), inner)
        {
            DataHealLabel = label;

            ConversionCore.TraceVerboseMessage(Message);
        }
        #endregion

        #region Interface
        public string DataHealLabel
        {
            get; private set;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The label is stored under the property's own name, ahead of the base exception's
            // data.
            info.AddValue("DataHealLabel", DataHealLabel);
            base.GetObjectData(info, context);
        }
        #endregion

        #region Helpers
        private static string _BuildMessage(string label)
        {
            // A null label appears as "?!" only in the message text, while DataHealLabel stays
            // null.
            return string.Format(_Format, label ?? "?!");
        }
        #endregion

        #region Data
        private const string _Format = "Data heal operation '{0}' cancelled.";
        #endregion
    }
}
