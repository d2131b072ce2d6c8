/*
 * Holds one value-validation rule as read-only data: its validation type, the value to check
 * against, a descriptor ID and an optional parameter, all fixed at construction.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM
{
    class ValueValidation : IValidationProperty
    {
        protected ValueValidation(ValType target, ValueValidationType type, object value, string descriptorID = null, string param = null)
        {
            Type = type;
            Value = value;
            Param = param;
            DescriptorID = descriptorID;
        }

        /// <summary>
        /// The constructor is protected, so code outside the class hierarchy creates instances
        /// here; no parameter is passed, so Param stays null.
        /// </summary>
        internal static IValidationProperty Create(ValType target, ValueValidationType type, object value, string descriptorID)
        {
            return new ValueValidation(target, type, value, descriptorID);
        }

        public ValueValidationType Type { get; private set; }

        public object Value { get; private set; }

        public string Param { get; private set; }

        public string DescriptorID { get; private set; }

        public IRelevance Relevance { get; private set; }
    }
}
