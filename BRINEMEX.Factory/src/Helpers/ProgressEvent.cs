/*
 * Wraps an IEventData so that events can be compared and hashed by what they report rather than by
 * identity. Every data property forwards to the wrapped event. For ReceiptFiled events, the
 * constructor also splits Param, reading a filing service from the second element and a service
 * name from the third. Equality and the cached hash both use only type, status, jurisdiction and
 * the case-insensitive service name.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities.Parsers;

namespace BRINEMEX.Factory.Helpers
{
    public class ProgressEvent : IEventData, IEquatable<ProgressEvent>
    {
        protected readonly IEventData _Nested;
        /// <summary>
        /// Federal is the jurisdiction whenever Param is not parsed.
        /// </summary>
        private ProgressEvent()
        {
            Jurisdiction = FilingService.Federal;
        }
        internal ProgressEvent(IEventData other)
            : this()
        {
            if (other == null)
                throw new ArgumentNullException();

            _Nested = other;
            // Other event types keep Federal and a null ServiceName.
            if (other.Type == EventType.ReceiptFiled)
            {
                var p = ArraySeparator.ReturnArray(other.Param);
                Jurisdiction = GetFilingService(p);
                ServiceName = GetServiceName(p);
            }
        }

        public FilingService Jurisdiction { get; private set; }
        public string ServiceName { get; private set; }
        public Guid EventID
        {
            get { return _Nested.EventID; }
        }

        public DateTime DateStamp
        {
            get { return _Nested.DateStamp; }
        }

        public EventType Type
        {
            get { return _Nested.Type; }
        }

        public EventStatus Status
        {
            get { return _Nested.Status; }
        }

        public string Name
        {
            get { return _Nested.Name; }
        }

        public string Param
        {
            get { return _Nested.Param; }
        }

        public string Array
        {
            get { return _Nested.Array; }
        }

        public string Message
        {
            get { return _Nested.Message; }
        }

        public string Description
        {
            get { return _Nested.Description; }
        }

        private int? hash;

        /// <summary>
        /// Equality compares type, status, jurisdiction and service name. Two events with different
        /// IDs or dates are equal when type, status, jurisdiction and the service name (ignoring case) match.
        /// </summary>
        public bool Equals(ProgressEvent other)
        {
            if (other == null)
                return false;
            return Type == other.Type && Status == other.Status && Jurisdiction == other.Jurisdiction
                && StringComparer.InvariantCultureIgnoreCase.Equals(ServiceName ?? string.Empty, other.ServiceName ?? string.Empty);
        }

        public static ProgressEvent AsProgressEvent(IEventData e)
        {
            // An existing ProgressEvent is returned as is; anything else is wrapped, and a null
            // argument throws from the constructor.
            return e as ProgressEvent ?? new ProgressEvent(e);

        }

        public static int CalculateHashCode(IEventData e)
        {
            // Null gives 0; otherwise the event is wrapped if needed so its hash agrees with
            // ProgressEvent equality.
            var result = 0;
            if (e != null)
            {
                result = AsProgressEvent(e).GetHashCode();
            }

            return result;
        }

        internal static BRINEMEX.Infrastructure.Enums.FilingService GetFilingService(string[] param)
        {
            FilingService result;
            // Enum.TryParse accepts enum names or numeric text; missing, short or unparsable input
            // falls back to Federal.
            if (param != null && param.Length > 1 && Enum.TryParse(param[1], out result))
                return result;
            return FilingService.Federal;
        }

        internal static string GetServiceName(string[] param)
        {
            return (param != null && param.Length >= 3) ? param[2] : null;
        }

        public static int CalculateHashCode(ProgressEvent e)
        {
            return e != null ? e.GetHashCode() : 0;
        }

        public override int GetHashCode()
        {
            // Computed once and cached. The four bytes are byte casts of type, status and
            // jurisdiction, plus one byte of the case-insensitive service name hash, with null
            // treated as empty as in Equals. Events that are equal therefore share a hash, while
            // distinct events may also collide.
            if (!hash.HasValue)
            {
                var bytes = new byte[]
                {
                    (byte)(int)Type,
                    (byte)(int)Status,
                    (byte)(int)Jurisdiction,
                    BitConverter.GetBytes(StringComparer.InvariantCultureIgnoreCase.GetHashCode(ServiceName ?? string.Empty))[0]
                };
                hash = BitConverter.ToInt32(bytes, 0);
            }
            return hash.Value;
        }

        public override bool Equals(object obj)
        {
            // Anything that is not an IEventData becomes null here and is not equal.
            var e = obj as IEventData;
            // Plain IEventData is wrapped first, so a ProgressEvent compares equal to a raw event
            // whose reported fields match.
            return e != null && Equals(AsProgressEvent(e));
        }
    }
}
