using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;

using static BRINEMEX.Infrastructure.Conversion;

namespace BRINEMEX.IO
{
    /// <summary>
    /// A series of helper methods to assist with using this information.
    /// </summary>
    public static class DataHealer
    {
        private const int conversionNoteType = 9998;

        /// <summary>
        /// A helper method to test the precondition.
        /// </summary>
        /// <param name="precondition">The precondition to test.</param>
        /// <returns>True if the precondition succeeds; false if otherwise.</returns>
        public static bool CheckPreCondition(Func<bool> precondition = null)
        {
            if (precondition == null) return true;

            return precondition();
        }

        /// <summary>
        /// Determines whether the data healing is supported for the current execution context
        /// for keywords.
        /// </summary>
        /// <param name="caller">The caller.</param>
        /// <param name="record">The record.</param>
        /// <param name="context">The conversion context.</param>
        /// <returns>True if it the attribute exists, false otherwise.</returns>
        public static bool VerifySpec(MethodBase caller, IBinaryRecord record, IImportContext context)
        {
            ConversionSpecAttribute spec = null;

            if (record?.ID == conversionNoteType)
            {
                spec = GetCustomAttributes<GroupHealSpecAttribute>(caller).
                    FirstOrDefault(x => VerifyGroupSpec(x, Conversion.ConvertToInteger(record?.Field1), context));
            }
            else
            {
                spec = GetCustomAttributes<KeywordHealSpecAttribute>(caller).
                    FirstOrDefault(x => VerifyKeywordSpec(x, record?.ID, context));
            }

            ConversionCore.TraceDataHeal(spec, spec != null);
            return (spec != null);
        }

        /// <summary>
        /// Determines whether the data healing is supported for the current execution context for a generic item.
        /// </summary>
        /// <param name="caller">The caller.</param>
        /// <param name="item">The item.</param>
        /// <param name="context">The conversion context.</param>
        /// <returns>True if it the attribute exists, false otherwise.</returns>
        public static bool VerifySpec(MethodBase caller, ITaxDataItem item, IImportContext context)
        {
            ConversionSpecAttribute spec = null;

            // check the item type
            switch (item?.Type)
            {
                case 'G':
                    spec = GetCustomAttributes<GroupHealSpecAttribute>(caller).
                        FirstOrDefault(x => VerifyGroupSpec(x, (item as IGroupData)?.GroupID, context));
                    break;
                case 'K':
                    spec = GetCustomAttributes<KeywordHealSpecAttribute>(caller).
                        FirstOrDefault(x => VerifyKeywordSpec(x, (item as IKeywordData)?.KeywordID, context));
                    break;
            }

            ConversionCore.TraceDataHeal(spec, (spec != null));
            return (spec != null);
        }

        /// <summary>
        /// Determines whether the data healing is supported for the current execution context for multiple groups.
        /// </summary>
        /// <param name="caller">The caller.</param>
        /// <param name="groups">The grouped list of data.</param>
        /// <param name="context">The conversion context.</param>
        /// <returns>True if it the attribute exists, false otherwise.</returns>
        public static bool VerifySpec(MethodBase caller, IEnumerable<IGroupData> groups, IImportContext context)
        {
            // check the item type
            var spec = GetCustomAttributes<GroupHealSpecAttribute>(caller).
                FirstOrDefault(s => groups.All(g => VerifyGroupSpec(s, g.GroupID, context)));

            ConversionCore.TraceDataHeal(spec, (spec != null));
            return (spec != null);
        }

        /// <summary>
        /// Determines whether the data healing is supported for the current execution context for a structure note.
        /// </summary>
        /// <param name="caller">The caller.</param>
        /// <param name="sData">The item.</param>
        /// <param name="context">The conversion context.</param>
        /// <returns>True if it the attribute exists, false otherwise.</returns>
        public static bool VerifySpec(MethodBase caller, IStructureData sData, IImportContext context)
        {
            ConversionSpecAttribute spec = null;

            if (sData != null)
            {
                var groupID = Conversion.ConvertToInteger(IDT.GetVal(sData.GetID, PartKey.SecondaryID));
                if (groupID != null)
                {
                    spec = GetCustomAttributes<GroupHealSpecAttribute>(caller).
                        FirstOrDefault(x => VerifyGroupSpec(x, groupID, context));
                }
                else
                {
                    var keywordID = Conversion.ConvertToInteger(IDT.GetVal(sData.GetID, PartKey.PrimaryID));
                    spec = GetCustomAttributes<KeywordHealSpecAttribute>(caller).
                        FirstOrDefault(x => VerifyKeywordSpec(x, keywordID, context));
                }
            }

            ConversionCore.TraceDataHeal(spec, (spec != null));
            return (spec != null);
        }

        private static bool VerifyKeywordSpec(KeywordHealSpecAttribute spec, int? keywordID, IImportContext context)
        {
            if (keywordID.HasValue && spec?.KeywordID == keywordID.Value)
            {
                return CheckContext(spec, context);
            }
            return false;
        }

        private static bool VerifyGroupSpec(GroupHealSpecAttribute spec, int? groupID, IImportContext context)
        {
            if (groupID.HasValue && spec?.GroupID == groupID.Value)
            {
                return CheckContext(spec, context);
            }
            return false;
        }

        private static bool CheckContext(ConversionSpecAttribute attribute, IImportContext context)
        {
            var value = false;
            if (attribute != null && context != null)
            {
                value = attribute.IsSupported(context.TaxType) && attribute.IsSupported(context.TaxYear);
            }

            return value;
        }

        private static IEnumerable<T> GetCustomAttributes<T>(MethodBase methodBase) where T : Attribute
        {
            var attributes = methodBase?.GetCustomAttributes(inherit: false);
            if (attributes != null)
            {
                for (int index = 0; index < attributes.Length; index++)
                {
                    var attribute = attributes[index] as T;
                    if (attribute == null) continue;

                    yield return attribute;
                }
            }
        }
    }
}
