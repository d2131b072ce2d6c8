using System;

namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// Exception carrying a numeric code, resource name and severity copied from an ExceptionCode
    /// or given directly.
    /// </summary>
    public class KnownException : Exception
    {
        private readonly Int32 code;
        private readonly String name;
        private readonly Byte severity;

        /// <summary>
        /// Message precedence: explicit message, then "Client.&lt;Name&gt;" resource, then
        /// "ServerErrors.&lt;Name&gt;", then "ErrorStrings.&lt;Name&gt;" resource. If no provider is set, all lookups give null and the
        /// base Exception supplies its default message.
        /// </summary>
        public KnownException(ExceptionCode exc, String message = null) : base(message ?? Resolver.Get("Client." + exc.Name) ?? Resolver.Get("ServerErrors." + exc.Name) ?? Resolver.Get("ErrorStrings." + exc.Name))
        {
            code = exc.Code;
            name = exc.Name;
            severity = exc.Severity;
        }

        /// <summary>
        /// Same message fallback chain as the ExceptionCode overload, for codes not declared in
        /// ExceptionCodes.
        /// </summary>
        public KnownException(Int32 code, String name, Byte severity, String message = null) : base(message ?? Resolver.Get("Client." + name) ?? Resolver.Get("ServerErrors." + name) ?? Resolver.Get("ErrorStrings." + name))
        {
            this.code = code;
            this.name = name;
            this.severity = severity;
        }

        public Int32 Code => code;
        public String Name => name;
        public Byte Severity => severity;
    }
}
