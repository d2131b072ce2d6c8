/*
 * Extends the base importer so that plan data passes through a healing step after the base import
 * and before it is returned. The healer is built on each call from two predicates, HasDefault and
 * HasE0, and each predicate marks a matching item as removed. Items from DataHealerT1 are then
 * appended to the healed list. The data is traced before and after healing.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.Portable.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEXWrapperLibrary.Extensions;

namespace BRINEMEXWrapperLibrary
{
    public class BRINEMEXImporterIntoDT : BRINEMEXImporter
    {
        public BRINEMEXImporterIntoDT(string name) : base(name)
        {
        }

        protected override IEnumerable<xData> ImportPlanData(IDataRequest request, IGetData getData, IImportContext context)
        {
            var planData = base.ImportPlanData(request, getData, context);

            ConversionCore.TraceData(planData, "planData");

            var healedPlanData = HealPlanData(planData, context);

            ConversionCore.TraceData(healedPlanData, "healed planData");

            return healedPlanData;
        }

        protected virtual IEnumerable<xData> HealPlanData(IEnumerable<xData> source, IImportContext context)
        {
            var healer = StructureDataHealer.Create()
                .AddRule("kw with default values",
                    x => HasDefault(x, context),
                    x => x.IsRemoved = true)
                .AddRule("e=0",
                    x => HasE0(x, context),
                    x => { x.IsRemoved = true; });

            System.Collections.Concurrent.IProducerConsumerCollection<xNote> notes = new System.Collections.Concurrent.ConcurrentQueue<xNote>();

            var healed = healer.Heal(source, note => notes.TryAdd(note));

            // The title-based items are computed from the list that is already healed and are
            // appended to it, so the two removal rules never see them.
            healed.AddRange(
                DataHealerT1.HealSexFromTitle(healed, context)
            );

            return healed;
        }

        /// <summary>
        /// The item is rejected when its K is in AcceptedDefaults or it has no definition.
        /// Otherwise, non-empty values are joined to definition values by ID, and the result is
        /// true only if at least one joined default is non-null and every joined value equals its
        /// default as an invariant-culture string. Example: values A="5" and B="" against defaults
        /// A=5 and B=7 drop B as empty and give true if 5 converts to "5". A joined pair with a
        /// null default makes the result false.
        /// </summary>
        protected bool HasDefault(xData item, IImportContext context)
        {
            var k = item.ID.GetK();
            if (k.HasValue && AcceptedDefaults.Contains(k.Value)) { return false; }

            var definition = DataHealerEx.FindDefinition(item, context);
            if (definition != null)
            {
                var hasDefaults = from xv in item.Values
                                  where !string.IsNullOrEmpty(xv.Value)
                                  join dv in definition.Values on xv.ID equals dv.ID
                                  select new { ID = xv.ID, Value = xv.Value, Default = Conversion.ConvertToString(dv.Default) };
                if (hasDefaults.Any(t => t.Default != null))
                {
                    return hasDefaults.All(x => StringComparer.InvariantCulture.Equals(x.Value, x.Default));
                }

            }
            return false;
        }

        private static readonly int[] AcceptedDefaults = { 12920, 14840 };

        /// <summary>
        /// The definition only has to exist. The result is true when the item has at least one
        /// value and every value is an enumeration equal to "0", so an item with no values is kept.
        /// </summary>
        protected bool HasE0(xData item, IImportContext context)
        {
            var result = false;
            var definition = DataHealerEx.FindDefinition(item, context);
            if (definition != null)
            {
                result = item.Values.Any() && item.Values.All(v => v.Type == BRINEMEX.Infrastructure.Enums.ValType.EnumerationType && v.Value == "0");
            }

            return result;
        }
    }
}
