/*
 * Returns a built-in validation rule for a value type and validation kind; only Date with Min or
 * Max has one. Each result is a new instance of the private SystemValidation class, seen by
 * callers only as IValidationProperty. Its properties are set by the constructor and its Relevance
 * is always EmptyRLC.Instance.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    public static class SystemValidations
    {
        public static IValidationProperty GetDefaultValidation(ValType valType, ValueValidationType validationType)
        {
            switch (valType)
            {
                case ValType.Date:
                    switch (validationType)
                    {
                        case ValueValidationType.Min:
                            // Date Min and Date Max both report FAILED_INCORRECT_DATE, with the
                            // bounds 1800-01-01 and 2999-12-31 carried in Value.
                            return new SystemValidation(SystemDescriptors.FAILED_INCORRECT_DATE, validationType, new DateTime(1800, 1, 1));
                        case ValueValidationType.Max:
                            return new SystemValidation(SystemDescriptors.FAILED_INCORRECT_DATE, validationType, new DateTime(2999, 12, 31));
                    }
                    break;
            }

            // Every other pair returns null, including non-date types and other validation kinds
            // on dates, so callers must handle a missing default.
            return null;
        }

        /// <summary>
        /// Represents a system validation (hidden, unused, but makes stuff work)
        /// </summary>
        private class SystemValidation : IValidationProperty
        {
            /// <summary>
            /// param defaults to null and GetDefaultValidation never passes it, so Param stays null
            /// on these objects.
            /// </summary>
            public SystemValidation(string descriptorID, ValueValidationType type, object value, string param = null)
            {
                DescriptorID = descriptorID;
                Type = type;
                Value = value;
                Param = param;
            }//ctor

            /// <summary>
            /// Obsolete stuff.
            /// </summary>
            public IRelevance Relevance { get; } = EmptyRLC.Instance;

            /// <summary>
            /// Not used.
            /// </summary>
            public string DescriptorID { get; protected set; }

            /// <summary>
            /// Not used.
            /// </summary>
            public string Param { get; protected set; }

            /// <summary>
            /// Not used.
            /// </summary>
            public ValueValidationType Type { get; protected set; }

            /// <summary>
            /// Not used.
            /// </summary>
            public object Value { get; protected set; }
        }//class

    }//class
}
