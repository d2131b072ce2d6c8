/*
 * Holds applicants and their structure items as a document that XPath walks through
 * DDMDocumentNavigator. Building follows a fixed order. Builder gives a fresh instance,
 * AddApplicants registers applicants that are not removed, keyed by ID, along with an optional
 * loader, and SetDataSelector may replace the filter. BuildDocument then runs the loader once per
 * applicant and stores the filtered lists. Later queries read that stored content, and the same
 * selector filters children when they are requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Evaluation
{
    internal class DDMDocument
                  : IDDMDocument
                  , IDDMDocumentBuilder
    {
        protected DDMDocument()
        {

        }

        #region CreateNavigator

        public XPathNavigator CreateNavigator()
        {
            return new DDMDocumentNavigator(this);
        }

        #endregion
        #region Applicants

        public IEnumerable<IApplicant> Applicants
        {
            // The sort runs on every read, so enumeration is always by ascending ApplicantID
            // whatever the order in which applicants were added.
            get { return this._Applicants.Values.OrderBy(x => x.ApplicantID); }
        }

        #endregion
        #region Data

        public IEnumerable<IStructureItem> GetDataForApplicant(short applicantID)
        {
            IList<IStructureItem> items;
            // An unknown ID, or any ID before BuildDocument has run, yields an empty sequence.
            if (_Content != null && _Content.TryGetValue(applicantID, out items)) {
                return items;
            }

            return Enumerable.Empty<IStructureItem>();
        }



        public IEnumerable<IStructureItem> GetChildren(IStructureItem item)
        {
            if (item != null && item.Children != null) {
                // Children are filtered lazily with the current selector, so they obey the same
                // rule as top-level items.
                return item.Children.Where(_DataSelector);
            }

            return Enumerable.Empty<IStructureItem>();
        }

        public IEnumerable<IValueItem> GetValues(IStructureItem item)
        {
            if (item != null && item.Values != null) {
                // Values are ordered ID 1, then 2, then 0, then every ID above 2 in source order.
                // Absent slots are null and are dropped below. Only the first value with ID 0, 1
                // or 2 is kept, and negative IDs never appear. For example, IDs {3, 0, 1} come out
                // as 1, 0, 3.
                var values = new List<IValueItem>()
                {
                    item.Values.FirstOrDefault(x => x.ID == 1),
                    item.Values.FirstOrDefault(x => x.ID == 2),
                    item.Values.FirstOrDefault(x => x.ID == 0),
                };
                values.AddRange(item.Values.Where(x => x.ID > 2));

                return values.Where(x => x != null);
            }

            return Enumerable.Empty<IValueItem>();
        }

        #endregion


        #region IDDMDocumentBuilder

        /// <summary>
        /// Every access creates a new, empty instance.
        /// </summary>
        internal static IDDMDocumentBuilder Builder { get { return new DDMDocument(); } }


        public IDDMDocumentBuilder AddApplicants(IEnumerable<IApplicant> applicants,
            Func<IApplicant, IEnumerable<IStructureItem>> dataLoader)
        {
            if (applicants != null) {
                foreach (var applicant in applicants.Where(x => !x.IsRemoved)) {
                    // Dictionary.Add throws on a repeated ApplicantID, including one repeated
                    // across separate AddApplicants calls.
                    this._Applicants.Add(applicant.ApplicantID, applicant);
                }
            }

            // A null loader keeps the one already set.
            this._DataLoader = dataLoader ?? _DataLoader;

            return this;
        }


        public IDDMDocumentBuilder SetDataSelector(Func<IStructureItem, bool> dataSelector)
        {
            if (dataSelector != null) {
                this._DataSelector = dataSelector;
            }

            return this;
        }


        public IDDMDocument BuildDocument()
        {
            foreach (var applicant in this.Applicants) {
                // Content is filled with Add, so a second BuildDocument call throws on the first
                // applicant. A loader returning null makes Where throw.
                _Content.Add(applicant.ApplicantID, _DataLoader(applicant)
                    .Where(_DataSelector)
                    .ToList());
            }

            return this;
        }

        #endregion

        protected readonly IDictionary<short, IApplicant> _Applicants
                                                        = new Dictionary<short, IApplicant>();
        protected readonly IDictionary<short, IList<IStructureItem>> _Content
                                                        = new Dictionary<short, IList<IStructureItem>>();


        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Func<IApplicant, IEnumerable<IStructureItem>> _DataLoader
                                                            = _ => new IStructureItem[0];
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Func<IStructureItem, bool> _DataSelector
                                            = x => x != null && x.IsRelevant && !x.Template;
    }
}
