/*
 * Holds minimal implementations of the host interfaces that a DDM request reads. Applicant gives
 * an id and a name, with a fixed identifier and birth date. Item is a return keyword that holds
 * one currency Amount. Plans, children, rules and expressions are empty, and the plan methods
 * return false, so the rules see only the keyword amounts the tests supply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace Program.Tests.DDM
{
    /// <summary>The host's applicant, as the DDM request reads it.</summary>
    internal sealed class Applicant : IApplicant
    {
        /// <summary>
        /// The id is the key DdmTests uses to find this applicant's items and the value its rules
        /// compare with $cc.
        /// </summary>
        public Applicant(short id, string name) { ApplicantID = id; Name = name; }
        /// <summary>
        /// A new Guid for each instance.
        /// </summary>
        public Guid GlobalID { get; } = Guid.NewGuid();
        public short ApplicantID { get; }
        public string Name { get; private set; }
        public string Ident { get; private set; } = "046454286";
        public string Date { get; private set; } = "1980-05-17";
        public bool IsRemoved { get; set; }
        /// <summary>
        /// Reads the current time on every get, like LastSync.
        /// </summary>
        public DateTime DateCreated => DateTime.Now;
        public DateTime DateModified { get; set; }
        public DateTime LastSync => DateTime.Now;
        public DateTime LastSyncCheck { get; set; }
        /// <summary>
        /// Ignores its arguments and returns the current time.
        /// </summary>
        public DateTime Sync(IApplicantData data, IEnumerable<IPlanData> refresh) => DateTime.Now;
        public IEnumerable<IPlan> Plans => Enumerable.Empty<IPlan>();
        public ReaderWriterLockSlim LockPlans { get; } = new ReaderWriterLockSlim();
        public bool HasPlans() => false;
        public bool HasPlan(int planID) => false;
        public bool AddPlan(IPlan plan) => false;
        public bool RemovePlan(int planID) => false;
        /// <summary>
        /// Name, Ident and Date can be changed only through this method.
        /// </summary>
        public void UpdateIdentifiers(string name, string identifier, string date) { Name = name; Ident = identifier; Date = date; }
        public void Cleanup() { }
    }

    /// <summary>A keyword of the return ("#K*id", of an instance if given) holding one amount (value 1).</summary>
    internal sealed class Item : IStructureItem
    {
        public Item(int keyword, decimal? amount, short? instance = null) { ID = IDT.Parse("#K*" + keyword, instance); Values = new IValueItem[] { new Amount(amount) }; }
        public Identifier ID { get; }
        public IEnumerable<IStructureItem> Children => Enumerable.Empty<IStructureItem>();
        public IEnumerable<IValueItem> Values { get; }
        public IEnumerable<IExpression> Expressions => Enumerable.Empty<IExpression>();
        public IEnumerable<IValidationProperty> Rules => Enumerable.Empty<IValidationProperty>();
        public bool Template => false;
        public bool IsRelevant => true;
        public short? MaxOccurs => null;
        public IRelevance Relevance => EmptyRLC.Instance;
        public bool Static => false;
        public bool FilterSelf(IRelevanceContext context) => false;
        public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context) => Children;
    }

    internal sealed class Amount : IValueDecimal
    {
        public Amount(decimal? value) { Value = value; }
        public decimal? Value { get; }
        public decimal? MinValue => null;
        public decimal? MaxValue => null;
        public string AmountMask => null;
        /// <summary>
        /// Value id 1, the value slot the keyword's amount sits in.
        /// </summary>
        public byte ID => 1;
        public ValType Type => ValType.Currency;
        public InputType Input => InputType.Currency;
        public IEnumerable<IValidationProperty> Validation => Enumerable.Empty<IValidationProperty>();
        public bool IsEnabled => true;
        public bool IsVisible => true;
        public object Object => Value;
        public object Default => null;
        public bool Required => false;
        /// <summary>
        /// Null when there is no amount, and otherwise the decimal's ToString under the current
        /// culture.
        /// </summary>
        public string ObjectString => Value?.ToString();
    }
}
