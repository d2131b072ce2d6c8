/*
 * Builds the permanent part of a carry-forward by reading the source filing through IGetData and
 * rebuilding it against the target year's structure. The filing gets a new FilingID, with
 * PrevFilingID linking it to the source. Only applicants and plans that are not removed are
 * copied. Each plan's data is rebuilt by walking the target structure and keeping only items whose
 * persistence rule marks them for carry-forward, or that have such a descendant. Each plan
 * receives a CarryForwardImportEvent that is marked successful as soon as any data item is rolled
 * into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO.Tools;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Utilities.Validation;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
    public class PermanentDataImporter : BRINEMEXImporter
    {
        #region Constructors

        public PermanentDataImporter(string name)
            : base(name)
        { }

        #endregion

        #region Implementation: IExternalImporter

        public override IFilingData Import(IFileProviderEx provider, IImportContext context)
        {
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedFormat);
            }
            // The store is chosen by the target year in context.TaxYear, while the request below
            // reads the source year, so source-year data is matched against target-year structure.
            var store = StoreFactory.GetStore(provider.TaxType, context.TaxYear);
            // A missing store, or one with no structure, means this tax type and year cannot be
            // rolled forward.
            if (store == null || !store.AllStructure.Any())
            {
                throw new ConversionException(ConversionErrorCode.NotSupported);
            }
            var getData = provider as IGetData;
            xFiling copy = null;
            var request = new DataRequest
            {
                UserID = context.UserID,
                FilingID = provider.ID,
                TaxType = provider.TaxType,
                TaxYear = provider.TaxYear
            };
            var filing = getData.GetFiling(request);
            if (filing != null)
            {
                copy = DomainPort.CopyFilingData(filing);
                copy.FilingID = Guid.NewGuid();
                copy.PrevFilingID = filing.FilingID;
                copy.Applicants = DomainPort.CopyApplicantDatas(getData.GetApplicants(request).Where(x => !x.IsRemoved));
                foreach (var applicant in copy.Applicants)
                {
                    // This nonsense ensures each applicant has a unique and persisted GlobalID.
                    _KLUDGE_FixApplicantGlobalID(applicant);

                    // The DataRequest copy constructor keeps user, filing, type and year; each
                    // nested request narrows the scope first to one applicant and then to one
                    // plan.
                    var req = new DataRequest(request) { ApplicantID = applicant.ApplicantID };
                    applicant.Plans = DomainPort.CopyPlanDatas(getData.GetPlans(req).Where(x => !x.IsRemoved));
                    foreach (var plan in applicant.Plans)
                    {
                        var brinemexEvent = CarryForwardImportEvent.CreatePerm(context.Version);
                        var rqst = new DataRequest(req) { PlanID = plan.PlanID };
                        var sourceData = DataPort.CopyDatas(getData.GetPlanData(rqst));
                        // Structure and data are grouped level by level on ID parts in the order
                        // Part2, Part1, Part3; nested children restart with the same order.
                        plan.Data = DataPort.CopyDatas(
                            RollForwardPlanData(
                                brinemexEvent,
                                store.AllStructure,
                                sourceData,
                                new[]
                                {
                                    PartKey.Part2, PartKey.Part1, PartKey.Part3
                                }));
                        // A copied plan may have no Events list, so one is created before the
                        // event is added.
                        if (plan.Events == null)
                        {
                            plan.Events = new List<xEvent>();
                        }
                        plan.Events.Add((xEvent)brinemexEvent);
                    }
                }
            }
            return copy;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Works recursively. While parts remain, carry-forward structure items and non-removed
        /// data are both grouped by the integer form of IDT.GetVal for the first part. Each
        /// structure group then recurses with its matching data group and the remaining parts. For
        /// example, structure groups 3 and 5 against data groups 5 and 7 recurse for 3 with no
        /// data, which produces nothing, and for 5 with its data; data group 7 is dropped. Once the
        /// parts run out, every structure item is paired with every data item in the group. If
        /// either input is empty, the result is an empty list.
        /// </summary>
        protected IEnumerable<xData> RollForwardPlanData(CarryForwardImportEvent cfEvent, IEnumerable<IStructureItem> allStructure, IEnumerable<IStructureData> allData, params PartKey[] parts)
        {
            var datas = new List<xData>();
            if (allStructure.Any() && allData.Any())
            {
                if (parts.Length > 0)
                {
                    var structures = (from x in allStructure where _ShouldCarryForward(x) select x).ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.ID, parts[0])));
                    // Removed data is filtered only here, at the grouping levels; the leaf pairing
                    // step copies whatever reaches it.
                    var fdatas = (from x in allData where x.GetIsRemoved == false select x).ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.GetID, parts[0])));
                    foreach (var structure in structures)
                    {
                        datas.AddRange(RollForwardPlanData(cfEvent, structure, fdatas[structure.Key], parts.Skip(1).ToArray()));
                    }
                }
                else
                {
                    foreach (var structure in allStructure)
                    {
                        foreach (var data in allData)
                        {
                            var d = DataPort.SetupData(data);
                            // Children are rolled against the structure's own children with the
                            // full part list, so nesting repeats the same three-level grouping.
                            d.Children.AddRange(RollForwardPlanData(cfEvent, structure.Children, data.GetChildren, PartKey.Part2, PartKey.Part1, PartKey.Part3));
                            d.Values.AddRange(RollForwardVal(structure, data.GetValues));
                            d.Notes.AddRange(RollForwardNotes(data.GetNotes));
                            datas.Add(d);
                            // Setting the status here means the event reports success as soon as
                            // one data item has been produced anywhere in the plan.
                            cfEvent.SetStatus(true);
                        }
                    }
                }
            }
            return datas;
        }

        /// <summary>
        /// Copies only the values whose ID appears among the structure's values, in the structure's
        /// order; values unknown to the structure are dropped. ToDictionary throws if two source
        /// values share an ID.
        /// </summary>
        protected virtual IEnumerable<xVal> RollForwardVal(IStructureItem structure, IEnumerable<IValueData> data)
        {
            var vals = new List<xVal>();
            if (data.Any())
            {
                var datas = data.ToDictionary(x => x.ID);
                foreach (var value in structure.Values)
                {
                    IValueData o = null;
                    if (datas.TryGetValue(value.ID, out o))
                    {
                        var v = DataPort.CopyVal(o);
                        vals.Add(v);
                    }
                }
            }
            return vals;
        }
        
        protected virtual IEnumerable<xNote> RollForwardNotes(IEnumerable<IStructureNote> notes)
        {
            return DataPort.CopyNotes(notes, null);
        }

        /// <summary>
        /// Returns true when the item's own Persistence rule parses to CalcCarryForward or
        /// PermCarryForward, or when any descendant qualifies, so a parent is kept for the sake of
        /// a flagged child. A missing or unparseable rule leaves the decision to the children. A
        /// null item returns false.
        /// </summary>
        private static bool _ShouldCarryForward(IStructureItem item)
        {
            var retVal = false;
            if (item != null)
            {
                var @override = ValidateProperties.GetProperty(ValueValidationType.Persistence, item.Rules);
                KeywordPersistence @enum;
                if (@override != null && Enum.TryParse(@override.ToString(), out @enum))
                {
                    retVal = (@enum == KeywordPersistence.CalcCarryForward || @enum == KeywordPersistence.PermCarryForward);
                }
                retVal = retVal || item.Children.Any(child => _ShouldCarryForward(child));
            }
            return retVal;
        }

        #endregion
    }
}
