/*
 * Walks a tree of structure items and their value items, checks each against validation properties
 * looked up for the current relevance context, and reports failures as StructureItemDiagnostic
 * instances through the addDiagnostic callback. Evaluate is the entry point. It recurses through
 * relevant items and their children, then applies the collective rules held by template items to
 * the non-template items that match them. Checks on a value or group share one Lazy<ILocation>.
 * Build reads its Value, so once a diagnostic is reported at a location, IsValueCreated turns true
 * and the remaining checks guarded by it are skipped there. Each method whose name starts with
 * Evaluate checks the cancellation token on entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.DDM.Evaluation.Functions.String;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Validation;

namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
    /// <summary>
    /// Within this class, instances are created only by Build, and every property has a private
    /// setter that is assigned only in the constructor.
    /// </summary>
    internal class StructureItemDiagnostic : IDiagnostic
    {
        #region Constructors

        /// <summary>
        /// A trailing dash suffix on the descriptor id that parses as a TaxJurisdiction is split
        /// off into Jurisdiction. LastIndexOf picks the last dash, and sepIndex &gt; 0 ignores a
        /// dash in the first position. Enum.TryParse also accepts numeric text, so "DM001-2" yields
        /// Jurisdiction (TaxJurisdiction)2 and DescriptorId "DM001". If the suffix does not parse,
        /// the whole id is kept and Jurisdiction stays null.
        /// </summary>
        protected StructureItemDiagnostic(int applicantID, string descriptorId, ILocation location, params object[] arguments)
        {
            this.ApplicantID = applicantID;
            this.DescriptorId = descriptorId ?? "DS002";
            this.GetLocation = location;
            // The params array is assigned as received. The rule checks pass the measured value
            // and the limit here, for example a count and a minimum. When a caller passes a null
            // array, this property is null.
            this.Arguments = arguments;

            int sepIndex = this.DescriptorId.LastIndexOf('-');
            if (sepIndex > 0 && Enum.TryParse(this.DescriptorId.Substring(sepIndex + 1), out TaxJurisdiction jur))
            {
                this.Jurisdiction = jur;
                this.DescriptorId = this.DescriptorId.Substring(0, sepIndex);
            }
        }

        #endregion

        #region Properties

        public int ApplicantID { get; private set; }

        public string DescriptorId { get; private set; }

        public ILocation GetLocation { get; private set; }

        public object[] Arguments { get; private set; }

        /// <summary>
        /// Null unless the descriptor id ended in a dash followed by text that parses as a
        /// jurisdiction.
        /// </summary>
        public TaxJurisdiction? Jurisdiction { get; private set; }

        /// <summary>
        /// Diagnostics from this class never offer actions.
        /// </summary>
        public IEnumerable<IDiagnosticAction> GetActions => Enumerable.Empty<IDiagnosticAction>();

        #endregion

        #region Fields

        /// <summary>
        /// Length limit for strings that have no Maximum validation. Exceeding it reports DW008
        /// rather than a configured descriptor.
        /// </summary>
        private const int _DefaultMaxLength = 200;

        /// <summary>
        /// Value item IDs that EvaluateValueItemCollection treats specially. IDs 1 and 2 may form a
        /// pair, and ID 0 drives checks on that pair.
        /// </summary>
        private const byte _Field1ID = 1;
        private const byte _Field2ID = 2;
        private const byte _Field3ID = 0;

        #endregion

        #region Build methods

        /// <summary>
        /// Reading location.Value here is what marks the Lazy as created. Callers test
        /// location.IsValueCreated to learn whether a diagnostic has already been reported at that
        /// location. The location itself is only built when a diagnostic is actually produced.
        /// </summary>
        private static IDiagnostic Build(int applicantID, string descriptorId, Lazy<ILocation> location, params object[] arguments)
        {
            return new StructureItemDiagnostic(applicantID, descriptorId, location.Value, arguments);
        }

        #endregion

        #region Evaluation methods

        /// <summary>
        /// A null sequence produces no diagnostics. Diagnostics reach addDiagnostic in the order
        /// they are found. Cancellation surfaces as OperationCanceledException from any level of
        /// the recursion.
        /// </summary>
        public static void Evaluate(IEnumerable<IStructureItem> data, IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (data != null)
            {
                EvaluateStructureItemCollection(data, context, addDiagnostic, cancellationToken);
            }
        }

        /// <summary>
        /// Makes two passes over the same sequence. The first pass checks each item on its own and
        /// recurses into its children. The second pass checks each template's rules against the
        /// items that match it. IsRelevant rejects templates in the first pass, so templates act
        /// only as rule holders. data is enumerated several times, so a lazily built sequence is
        /// run again each time.
        /// </summary>
        private static void EvaluateStructureItemCollection(IEnumerable<IStructureItem> data, IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (data.Any())
            {
                foreach (var item in data)
                {
                    EvaluateStructureItem(item, context, addDiagnostic, cancellationToken);
                }

                // Items are matched to a template with IDT.CompareParts on their IDs. Only the
                // IsRelevant flag is tested here, not the relevance context. multiples is a
                // deferred query, so it is evaluated again for the structure rules and for each
                // template value.
                foreach (var template in data.Where(item => item.Template))
                {
                    var multiples = data.Where(item => !item.Template && item.IsRelevant && IDT.CompareParts(item.ID, template.ID));

                    // Structure-level count rules run only when template.Rules has entries. The
                    // per-value rules below run for every template value regardless.
                    if (template.Rules.Any())
                    {
                        EvaluateCollectiveRules(template, multiples, context, addDiagnostic, cancellationToken);
                    }

                    foreach (var templateValue in template.Values)
                    {
                        // For each template value, this gathers the values with the same ID from
                        // every matching item, so sum and count rules apply across all
                        // repetitions. Example: template value ID 4 and three matching items
                        // holding 10, 20 and null under ID 4 give a collective set of three
                        // values.
                        EvaluateCollectiveRules(templateValue, multiples.SelectMany(v => v.Values).Where(v => templateValue.ID == v.ID), context, addDiagnostic, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// An item that fails IsRelevant is skipped together with all its descendants. The item's
        /// own values are checked before its children.
        /// </summary>
        private static void EvaluateStructureItem(IStructureItem item, IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // A null item or a null context makes IsRelevant return false, so nothing under it is
            // evaluated.
            if (IsRelevant(item, context))
            {
                EvaluateValueItemCollection(context, item, addDiagnostic, cancellationToken);
                EvaluateStructureItemCollection(item.Children, context, addDiagnostic, cancellationToken);
            }
        }

        /// <summary>
        /// Compares MinimumCount and MaximumCount from the template with the number of matching
        /// items that are relevant and hold any data. Example: MinimumCount 2 with three matches,
        /// one of them empty, gives a count of 2 and no diagnostic. With two empty matches the
        /// count is 1, and the diagnostic carries the arguments 1 and 2. Because Build creates the
        /// shared location, a failed minimum stops the maximum check.
        /// </summary>
        private static void EvaluateCollectiveRules(IStructureItem template, IEnumerable<IStructureItem> items, IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The diagnostic points at the first matching item, or at the template itself when
            // there are none.
            var location = new Lazy<ILocation>(() => DiagnosticLocationBuilder.BuildStructureItemLocation(items.FirstOrDefault() ?? template));
            var min = ValidateProperties.GetValidationProperty(template, ValueValidationType.MinimumCount, context.RelevanceContext);
            var max = ValidateProperties.GetValidationProperty(template, ValueValidationType.MaximumCount, context.RelevanceContext);

            var minInt = Conversion.ConvertToInteger(min?.Value);
            var maxInt = Conversion.ConvertToInteger(max?.Value);

            if (minInt.HasValue || maxInt.HasValue)
            {
                var count = items.Count(s => s.IsRelevant && DataUtility.HasAnyData(s));
                if (minInt.HasValue && !location.IsValueCreated && count < minInt.Value)
                {
                    addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.None, min.Type), location, count, minInt.Value));
                }
                if (maxInt.HasValue && !location.IsValueCreated && count > maxInt.Value)
                {
                    addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.None, max.Type), location, count, maxInt.Value));
                }
            }
        }

        /// <summary>
        /// Dispatches on the template's type. OfType drops values whose runtime type does not
        /// match, so only values of the same kind are aggregated. Boolean, Date and String have no
        /// collective rules, None is ignored, and any other type throws NotImplementedException.
        /// </summary>
        private static void EvaluateCollectiveRules(IValueItem template, IEnumerable<IValueItem> values, IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Points at the first collected value, or at the template when the set is empty.
            var location = new Lazy<ILocation>(() => DiagnosticLocationBuilder.BuildValueItemLocation(values.FirstOrDefault() ?? template));

            var type = template.Type;
            switch (type)
            {
                case ValType.Boolean:
                    EvaluateBooleanCollectiveRules(context, template as IValueBoolean, values.OfType<IValueBoolean>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.Date:
                    EvaluateDateCollectiveRules(context, template as IValueDate, values.OfType<IValueDate>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.Decimal:
                    EvaluateDecimalCollectiveRules(context, template as IValueDecimal, values.OfType<IValueDecimal>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.Enumeration:
                    EvaluateEnumCollectiveRules(context, template as IValueEnum, values.OfType<IValueEnum>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.Float:
                    EvaluateFloatCollectiveRules(context, template as IValueFloat, values.OfType<IValueFloat>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.Integer:
                    EvaluateIntegerCollectiveRules(context, template as IValueInteger, values.OfType<IValueInteger>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.String:
                    EvaluateStringCollectiveRules(context, template as IValueString, values.OfType<IValueString>(), location, addDiagnostic, cancellationToken);
                    break;
                case ValType.None:
                    break;
                default:
                    throw new NotImplementedException(template.Type.ToString());
            }
        }

        /// <summary>
        /// Handles the relations between the fields with IDs 1, 2 and 0 in one structure item, then
        /// runs the per-value checks for every value, including IDs 1 and 2. The pair and ID 0
        /// checks report DM002 or DM006 through the same Lazy locations that EvaluateValueItem
        /// later receives. A value flagged here therefore skips its type-specific checks there. The
        /// Required check is not guarded by the location, so it still runs. A flag raised while
        /// visiting ID 0 only has this effect when fields 1 and 2 come after ID 0 in item.Values.
        /// </summary>
        private static void EvaluateValueItemCollection(IDDMEvaluationContext context, IStructureItem item, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (item != null && item.Values != null)
            {
                // Each value gets one lazy location and one lazy HasData. The query is
                // materialized once, so field1 and field2 below share their instances with the
                // foreach loop.
                var values = item.Values.Select(x => new { x, location = new Lazy<ILocation>(() => DiagnosticLocationBuilder.BuildValueItemLocation(x)) }).Select(a => new { Object = a.x, Location = a.location, HasData = new Lazy<bool>(() => DataUtility.HasAnyData(a.x)) }).ToList();
                // FirstOrDefault takes the first value with each ID, and later duplicates are seen
                // only by the loop. Either field can be null when the item lacks that ID.
                var field1 = values.FirstOrDefault(x => x.Object.ID == _Field1ID);
                var field2 = values.FirstOrDefault(x => x.Object.ID == _Field2ID);

                // [One-off kludge]
                // Check if we really have a pair of fields that needed hidden fields (fed by DM006)
                // or if they are really just individual fields that are mistakenly composed into a pair.
                var field1_IsTaxField = (field1 != null) && IsTaxField(field1.Object);
                var field2_IsTaxField = (field2 != null) && IsTaxField(field2.Object);
                // The pair test requires both fields to be non-null, which is why field1 and
                // field2 are dereferenced inside this block without checks.
                if (_KLUDGE_IsReallyAPair(item, field1?.Object, field2?.Object) && (field1_IsTaxField || field2_IsTaxField))
                {
                    // [End one-off kludge]

                    if (field1.HasData.Value)
                    {
                        // When field 1 has data, field 2 gets DM002 if IsTaxField accepts it and
                        // it is empty. When both fields are empty, nothing is reported here.
                        if (field2_IsTaxField && !field2.HasData.Value && !field2.Location.IsValueCreated)
                        {
                            addDiagnostic(Build(context.CurrentApplicant, "DM002", field2.Location));
                        }
                    }
                    else if (field1_IsTaxField && field2.HasData.Value && !field1.Location.IsValueCreated)
                    {
                        // When field 1 is empty and IsTaxField accepts it, it gets DM002 only if
                        // field 2 has data.
                        addDiagnostic(Build(context.CurrentApplicant, "DM002", field1.Location));
                    }
                }

                foreach (var value in values)
                {
                    switch (value.Object.ID)
                    {
                        // IDs 1 and 2 get no cross-field handling in the loop. They are still
                        // checked on their own by EvaluateValueItem at the end of each iteration.
                        case _Field1ID:
                        case _Field2ID:
                            break;
                        case _Field3ID:
                            // When the ID 0 field has data, the first empty field among 1 and 2
                            // that IsTaxField accepts gets DM002. Field 2 is considered only if
                            // field 1 is not such an empty field.
                            if (value.HasData.Value)
                            {
                                if (field1_IsTaxField && !field1.HasData.Value)
                                {
                                    if (!field1.Location.IsValueCreated)
                                    {
                                        addDiagnostic(Build(context.CurrentApplicant, "DM002", field1.Location));
                                    }
                                }
                                else if (field2_IsTaxField && !field2.HasData.Value)
                                {
                                    if (!field2.Location.IsValueCreated)
                                    {
                                        addDiagnostic(Build(context.CurrentApplicant, "DM002", field2.Location));
                                    }
                                }
                            }
                            else
                            {
                                // When the ID 0 field is empty, a RequiredIf rule on the first
                                // non-Boolean of fields 1 and 2 decides whether ID 0 is needed.
                                // Both the target's data and the rule value are converted to
                                // ushort and must be equal. Example: a target holding 3 with a
                                // RequiredIf value of 3 reports at the ID 0 location. A target of
                                // 4 against 3, or a value that does not convert, reports nothing.
                                var target = new[] { field1, field2 }.FirstOrDefault(x => x != null && x.Object.Type != ValType.Boolean);
                                var validation = target != null ? ValidateProperties.GetValidationProperty(target.Object, ValueValidationType.RequiredIf, context.RelevanceContext) : null;
                                if (target != null && !value.Location.IsValueCreated && validation != null)
                                {
                                    var targetData = Conversion.ConvertToUShort(target.Object.Object);
                                    var allData = Conversion.ConvertToUShort(validation.Value);
                                    if (targetData.HasValue && allData.HasValue && targetData.Value == allData.Value)
                                    {
                                        // A target with an input type reports at once. A target
                                        // with InputType.None also needs targetEmpty to hold data.
                                        if (target.Object.Input != InputType.None)
                                        {
                                            addDiagnostic(Build(context.CurrentApplicant, validation.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(target.Object.Type, validation.Type), value.Location));
                                        }
                                        else
                                        {
                                            // Picks the first of fields 1 and 2 that is null or
                                            // not Boolean. If field 1 is missing, the pick is null
                                            // and nothing is reported.
                                            var targetEmpty = new[] { field1, field2 }.FirstOrDefault(x => x == null || !(x.Object.Type == ValType.Boolean));
                                            if (targetEmpty != null && DataUtility.HasAnyData(targetEmpty.Object))
                                            {
                                                addDiagnostic(Build(context.CurrentApplicant, validation.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(target.Object.Type, validation.Type), value.Location));
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        default:
                            // Any other ID that IsAltJ accepts and that holds data requires a
                            // field of the same type among 1 and 2 to be filled. Field 1 is
                            // preferred when its type matches, and DM006 goes to the chosen field
                            // if it is empty. Field 2 is checked only when field 1 is missing or
                            // of a different type.
                            if (DataUtility.IsAltJ(value.Object.ID) && value.HasData.Value)
                            {
                                if (field1 != null && field1.Object.Type == value.Object.Type)
                                {
                                    if (!field1.HasData.Value && !field1.Location.IsValueCreated)
                                    {
                                        addDiagnostic(Build(context.CurrentApplicant, "DM006", field1.Location));
                                    }
                                }
                                else if (field2 != null && field2.Object.Type == value.Object.Type)
                                {
                                    if (!field2.HasData.Value && !field2.Location.IsValueCreated)
                                    {
                                        addDiagnostic(Build(context.CurrentApplicant, "DM006", field2.Location));
                                    }
                                }
                            }
                            break;
                    }

                    // Runs for every value, whatever branch of the switch was taken.
                    EvaluateValueItem(context, value.Object, value.Location, addDiagnostic, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Required is checked first and regardless of the location state. Type-specific checks run
        /// only while no diagnostic has been built at this location. A missing required value
        /// reports DM001 or its configured descriptor. When privacy protection applies, it reports
        /// DM005 instead, with that id as its argument.
        /// </summary>
        private static void EvaluateValueItem(IDDMEvaluationContext context, IValueItem value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (value != null)
            {
                var privacyProtected = ValidateProperties.GetValidationProperty(value, ValueValidationType.PrivacyProtected, context.RelevanceContext);
                // Privacy protection counts only when the rule converts to true and the evaluation
                // mode is less than PreCommit.
                bool privacyProtectedBool = privacyProtected != null && Conversion.ConvertToBooleanSafe(privacyProtected.Value) && context.EvaluationMode < DDMEvaluationMode.PreCommit;

                var required = ValidateProperties.GetValidationProperty(value, ValueValidationType.Required, context.RelevanceContext);
                if (required != null && Conversion.ConvertToBooleanSafe(required.Value))
                {
                    if (!DataUtility.HasAnyData(value))
                    {
                        var diagnosticId = required.DescriptorID ?? "DM001";
                        // Without privacy protection, descriptorArgs is null and is passed as the
                        // params array itself, so Arguments ends up null rather than empty.
                        var descriptorArgs = privacyProtectedBool ? new object[] { diagnosticId } : null;
                        addDiagnostic(Build(context.CurrentApplicant, privacyProtectedBool ? "DM005" : diagnosticId, location, descriptorArgs));
                    }
                    else if (privacyProtectedBool && context.EvaluationMode == DDMEvaluationMode.Final)
                    {
                        // A present but privacy-protected value in Final mode reports DI002 on a
                        // new Lazy of its own. That report neither depends on nor marks the shared
                        // location, so the type checks below still run.
                        addDiagnostic(Build(context.CurrentApplicant, "DI002", new Lazy<ILocation>(() => DiagnosticLocationBuilder.BuildValueItemLocation(value))));
                    }
                }

                if (!location.IsValueCreated)
                {
                    // None has no per-value checks, and a type outside the listed ones throws
                    // NotImplementedException.
                    switch (value.Type)
                    {
                        case ValType.None:
                            break;
                        case ValType.Boolean:
                            EvaluateBooleanValueItem(context, value as IValueBoolean, location, addDiagnostic, cancellationToken);
                            break;
                        case ValType.Date:
                            EvaluateDateValueItem(context, value as IValueDate, location, addDiagnostic, cancellationToken);
                            break;
                        case ValType.Decimal:
                            EvaluateDecimalValueItem(context, value as IValueDecimal, location, addDiagnostic, cancellationToken);
                            break;
                        case ValType.Float:
                            EvaluateFloatValueItem(context, value as IValueFloat, location, addDiagnostic, cancellationToken);
                            break;
                        case ValType.Integer:
                            EvaluateIntegerValueItem(context, value as IValueInteger, location, addDiagnostic, cancellationToken);
                            break;
                        case ValType.Enumeration:
                            EvaluateEnumValueItem(context, value as IValueEnum, location, addDiagnostic, cancellationToken);
                            break;
                        case ValType.String:
                            EvaluateStringValueItem(context, value as IValueString, location, addDiagnostic, cancellationToken);
                            break;
                        default:
                            throw new NotImplementedException(value.Type.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// An item is relevant when it is not a template, is flagged relevant, and is accepted by
        /// the relevance context. An item whose ID has a qualifier part that converts to an integer
        /// of 1000000 or more is then excluded. A qualifier of 999999 keeps the item, while 1000000
        /// drops it. A missing qualifier, or one that does not convert, leaves the result
        /// unchanged.
        /// </summary>
        private static bool IsRelevant(IStructureItem item, IDDMEvaluationContext context)
        {
            var result = item != null && context != null && !item.Template && item.IsRelevant && item.Relevance.CheckContext(context.RelevanceContext);
            if (result)
            {
                var qual = IDT.GetPart(item.ID, PartKey.Qualifier);
                if (qual != null)
                {
                    var extensionLevel = Conversion.ConvertToInteger(qual.Val);
                    if (extensionLevel.HasValue)
                    {
                        result = extensionLevel.Value < 1000000;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only for a non-null value whose type is not None, Boolean or String and whose input
        /// type is not None. Date, Decimal, Enumeration, Float and Integer values qualify when they
        /// have an input type.
        /// </summary>
        private static bool IsTaxField(IValueItem item)
        {
            bool result = false;
            if (item != null)
            {
                result = true;
                switch (item.Type)
                {
                    case ValType.None:
                    case ValType.Boolean:
                    case ValType.String:
                        result = false;
                        break;
                    default:
                        break;
                }

                if (result && item.Input == InputType.None)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Split characters used by UnformatSin.
        /// </summary>
        private static readonly char[] sinSeparators = { '-' };

        /// <summary>
        /// Both fields must exist, be non-Boolean and have an input type. The item's Family part
        /// then rules out a fixed set of families, whose fields are treated as separate. An item
        /// without a Family value counts as a pair.
        /// </summary>
        private static bool _KLUDGE_IsReallyAPair(IStructureItem item, IValueItem field1, IValueItem field2)
        {
            if (item != null && field1 != null && field2 != null
                && field1.Type != ValType.Boolean && field2.Type != ValType.Boolean
                && field1.Input != InputType.None && field2.Input != InputType.None)
            {
                var v = IDT.GetVal(item.ID, PartKey.Family);
                if (v != null)
                {
                    // Families listed here are never treated as pairs, whatever their fields hold.
                    switch ((int)v)
                    {
                        case 12302:
                        case 13600:
                        case 15045:
                        case 15076:
                        case 15079:
                            return false;
                    }
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Boolean

        /// <summary>
        /// Reports when the stored value equals an Equality rule's value, with the rule value as
        /// the only argument. The loop breaks after the first report because the location is then
        /// created. Every Equality loop below follows the same pattern.
        /// </summary>
        private static void EvaluateBooleanValueItem(IDDMEvaluationContext context, IValueBoolean value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            foreach (var equality in ValidateProperties.GetValidationProperties(value, ValueValidationType.Equality, context.RelevanceContext))
            {
                if (!location.IsValueCreated)
                {
                    var val = Conversion.ConvertToBooleanNull(equality.Value);
                    if (value.Value == val)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, equality.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, equality.Type), location, val));
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Boolean values have no collective rules; only the cancellation check runs.
        /// </summary>
        private static void EvaluateBooleanCollectiveRules(IDDMEvaluationContext context, IValueBoolean template, IEnumerable<IValueBoolean> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // None
        }

        #endregion

        #region Date

        /// <summary>
        /// Only a value that is present is checked. Minimum and maximum compare the date part only,
        /// and fall back to the system default validations when none is configured for the item. A
        /// Minimum failure creates the location, so the Maximum and Equality checks are then
        /// skipped.
        /// </summary>
        private static void EvaluateDateValueItem(IDDMEvaluationContext context, IValueDate value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (value != null && value.Value != null)
            {
                var val = value.Value.Value.Date;

                var min = ValidateProperties.GetValidationProperty(value, ValueValidationType.Minimum, context.RelevanceContext) ?? SystemValidations.GetDefaultValidation(ValType.Date, ValueValidationType.Minimum);
                if (min != null && !location.IsValueCreated)
                {
                    DateTime minVal = Conversion.ConvertToDate(min.Value);
                    if (val.CompareTo(minVal) < 0)
                    {
                        // Arguments are the date part of the value and the minimum, for example a
                        // value on the 3rd against a minimum on the 5th.
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, min.Type), location, val, minVal));
                    }
                }

                var max = ValidateProperties.GetValidationProperty(value, ValueValidationType.Maximum, context.RelevanceContext) ?? SystemValidations.GetDefaultValidation(ValType.Date, ValueValidationType.Maximum);
                if (max != null && !location.IsValueCreated)
                {
                    DateTime maxVal = Conversion.ConvertToDate(max.Value);
                    if (val.CompareTo(maxVal) > 0)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, max.Type), location, val, maxVal));
                    }
                }

                // Equality compares the full stored value, including any time of day, not the date
                // part used for the limits above.
                foreach (var equality in ValidateProperties.GetValidationProperties(value, ValueValidationType.Equality, context.RelevanceContext))
                {
                    if (!location.IsValueCreated)
                    {
                        var equalityVal = Conversion.ConvertToDate(equality.Value);
                        if (value.Value == equalityVal)
                        {
                            addDiagnostic(Build(context.CurrentApplicant, equality.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, equality.Type), location, equalityVal));
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Date values have no collective rules.
        /// </summary>
        private static void EvaluateDateCollectiveRules(IDDMEvaluationContext context, IValueDate template, IEnumerable<IValueDate> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // None
        }

        #endregion

        #region Decimal

        /// <summary>
        /// Checks in the same order as dates, but with no default limits. Minimum, Maximum and
        /// Equality values must convert to decimal, because .Value on a failed conversion throws
        /// InvalidOperationException. Example: a value of 5 with a Minimum of "10" reports with the
        /// arguments 5 and 10.
        /// </summary>
        private static void EvaluateDecimalValueItem(IDDMEvaluationContext context, IValueDecimal value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (value != null && value.Value.HasValue)
            {
                var val = value.Value.Value;

                var min = ValidateProperties.GetValidationProperty(value, ValueValidationType.Minimum, context.RelevanceContext);
                if (min != null && !location.IsValueCreated)
                {
                    decimal minVal = Conversion.ConvertToDecimal(min.Value).Value;
                    if (val < minVal)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, min.Type), location, val, minVal));
                    }
                }

                var max = ValidateProperties.GetValidationProperty(value, ValueValidationType.Maximum, context.RelevanceContext);
                if (max != null && !location.IsValueCreated)
                {
                    decimal maxVal = Conversion.ConvertToDecimal(max.Value).Value;
                    if (val > maxVal)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, max.Type), location, val, maxVal));
                    }
                }

                foreach (var equality in ValidateProperties.GetValidationProperties(value, ValueValidationType.Equality, context.RelevanceContext))
                {
                    if (!location.IsValueCreated)
                    {
                        var equalityVal = Conversion.ConvertToDecimal(equality.Value).Value;
                        if (val == equalityVal)
                        {
                            addDiagnostic(Build(context.CurrentApplicant, equality.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, equality.Type), location, equalityVal));
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the values from all matching items and compares the total with MinimumSum and
        /// MaximumSum. Enumerable.Sum skips nulls, so empty values add nothing. Example: 10, null
        /// and 5 with a MinimumSum of 20 give 15, and the diagnostic carries 15 and 20. An empty
        /// set is skipped by values.Any().
        /// </summary>
        private static void EvaluateDecimalCollectiveRules(IDDMEvaluationContext context, IValueDecimal template, IEnumerable<IValueDecimal> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (template != null && values != null && values.Any())
            {
                var min = ValidateProperties.GetValidationProperty(template, ValueValidationType.MinimumSum, context.RelevanceContext);
                var max = ValidateProperties.GetValidationProperty(template, ValueValidationType.MaximumSum, context.RelevanceContext);

                var minDecimal = Conversion.ConvertToDecimal(min?.Value);
                var maxDecimal = Conversion.ConvertToDecimal(max?.Value);

                if (minDecimal.HasValue || maxDecimal.HasValue)
                {
                    var sum = values.Sum(v => v.Value);
                    if (sum.HasValue && minDecimal.HasValue && !location.IsValueCreated && sum.Value < minDecimal.Value)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, min.Type), location, sum.Value, minDecimal.Value));
                    }
                    if (sum.HasValue && maxDecimal.HasValue && !location.IsValueCreated && sum.Value > maxDecimal.Value)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, max.Type), location, sum.Value, maxDecimal.Value));
                    }
                }
            }
        }

        #endregion

        #region Float

        /// <summary>
        /// Works like the decimal check, using double. Equality is an exact double comparison, so
        /// values that differ only by rounding do not match.
        /// </summary>
        private static void EvaluateFloatValueItem(IDDMEvaluationContext context, IValueFloat value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (value != null && value.Value.HasValue)
            {
                var val = value.Value.Value;

                var min = ValidateProperties.GetValidationProperty(value, ValueValidationType.Minimum, context.RelevanceContext);
                if (min != null && !location.IsValueCreated)
                {
                    double minVal = Conversion.ConvertToFloat(min.Value).Value;
                    if (val < minVal)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, min.Type), location, val, minVal));
                    }
                }

                var max = ValidateProperties.GetValidationProperty(value, ValueValidationType.Maximum, context.RelevanceContext);
                if (max != null && !location.IsValueCreated)
                {
                    double maxVal = Conversion.ConvertToFloat(max.Value).Value;
                    if (val > maxVal)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, max.Type), location, val, maxVal));
                    }
                }

                foreach (var equality in ValidateProperties.GetValidationProperties(value, ValueValidationType.Equality, context.RelevanceContext))
                {
                    if (!location.IsValueCreated)
                    {
                        var equalityVal = Conversion.ConvertToFloat(equality.Value).Value;
                        if (val == equalityVal)
                        {
                            addDiagnostic(Build(context.CurrentApplicant, equality.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, equality.Type), location, equalityVal));
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Float version of the decimal sum rule. Null values are skipped by Enumerable.Sum, and a
        /// failed minimum suppresses the maximum check.
        /// </summary>
        private static void EvaluateFloatCollectiveRules(IDDMEvaluationContext context, IValueFloat template, IEnumerable<IValueFloat> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (template != null && values != null && values.Any())
            {
                var min = ValidateProperties.GetValidationProperty(template, ValueValidationType.MinimumSum, context.RelevanceContext);
                var max = ValidateProperties.GetValidationProperty(template, ValueValidationType.MaximumSum, context.RelevanceContext);

                var minFloat = Conversion.ConvertToFloat(min?.Value);
                var maxFloat = Conversion.ConvertToFloat(max?.Value);

                if (minFloat.HasValue || maxFloat.HasValue)
                {
                    var sum = values.Sum(v => v.Value);
                    if (sum.HasValue && minFloat.HasValue && !location.IsValueCreated && sum.Value < minFloat.Value)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, min.Type), location, sum.Value, minFloat.Value));
                    }
                    if (sum.HasValue && maxFloat.HasValue && !location.IsValueCreated && sum.Value > maxFloat.Value)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, max.Type), location, sum.Value, maxFloat.Value));
                    }
                }
            }
        }

        #endregion

        #region Integer

        /// <summary>
        /// Integer rule values must convert, because .Value on a failed conversion throws
        /// InvalidOperationException. Arguments are the value and the limit, for example 120 and
        /// 100 for a Maximum of 100.
        /// </summary>
        private static void EvaluateIntegerValueItem(IDDMEvaluationContext context, IValueInteger value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (value != null && value.Value.HasValue && !location.IsValueCreated)
            {
                var val = value.Value.Value;

                var min = ValidateProperties.GetValidationProperty(value, ValueValidationType.Minimum, context.RelevanceContext);
                if (min != null && !location.IsValueCreated)
                {
                    int minVal = Conversion.ConvertToInteger(min.Value).Value;
                    if (val < minVal)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, min.Type), location, val, minVal));
                    }
                }

                var max = ValidateProperties.GetValidationProperty(value, ValueValidationType.Maximum, context.RelevanceContext);
                if (max != null && !location.IsValueCreated)
                {
                    int maxVal = Conversion.ConvertToInteger(max.Value).Value;
                    if (val > maxVal)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, max.Type), location, val, maxVal));
                    }
                }

                foreach (var equality in ValidateProperties.GetValidationProperties(value, ValueValidationType.Equality, context.RelevanceContext))
                {
                    if (!location.IsValueCreated)
                    {
                        var equalityVal = Conversion.ConvertToInteger(equality.Value).Value;
                        if (val == equalityVal)
                        {
                            addDiagnostic(Build(context.CurrentApplicant, equality.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, equality.Type), location, equalityVal));
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the decimal and float versions, the sum is computed even when no limits are
        /// configured. Enumerable.Sum over int? uses checked arithmetic and throws
        /// OverflowException when the total passes int.MaxValue.
        /// </summary>
        private static void EvaluateIntegerCollectiveRules(IDDMEvaluationContext context, IValueInteger template, IEnumerable<IValueInteger> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (template != null && values != null && values.Any())
            {
                var min = ValidateProperties.GetValidationProperty(template, ValueValidationType.MinimumSum, context.RelevanceContext);
                var max = ValidateProperties.GetValidationProperty(template, ValueValidationType.MaximumSum, context.RelevanceContext);

                var minInt = Conversion.ConvertToInteger(min?.Value);
                var maxInt = Conversion.ConvertToInteger(max?.Value);

                var sum = values.Sum(v => v.Value);

                if (sum.HasValue && minInt.HasValue && !location.IsValueCreated && sum.Value < minInt.Value)
                {
                    addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, min.Type), location, sum.Value, minInt.Value));
                }
                if (sum.HasValue && maxInt.HasValue && !location.IsValueCreated && sum.Value > maxInt.Value)
                {
                    addDiagnostic(Build(context.CurrentApplicant, max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, max.Type), location, sum.Value, maxInt.Value));
                }
            }
        }

        #endregion

        #region Enum

        /// <summary>
        /// Enumeration values have no per-value rules; only the cancellation check runs.
        /// </summary>
        private static void EvaluateEnumValueItem(IDDMEvaluationContext context, IValueEnum value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // None
        }

        /// <summary>
        /// Counts how often each non-zero option is chosen across the matching values, and applies
        /// Exclusive and Inclusive caps per option. Each option group has its own location at the
        /// second value holding that option when there is one, so a report points at the first
        /// repeat. Because groups own their locations, a group already reported under Exclusive is
        /// skipped under Inclusive.
        /// </summary>
        private static void EvaluateEnumCollectiveRules(IDDMEvaluationContext context, IValueEnum template, IEnumerable<IValueEnum> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnoatic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (template != null)
            {
                // Zero counts as no choice and is dropped before grouping. ToList fixes the groups
                // and their Lazy locations, so both rule passes share them.
                var counts = values.Where(x => x.Value > byte.MinValue).GroupBy(x => x.Value).Select(g => new { Option = g.Key, Count = g.Count(), Location = new Lazy<ILocation>(() => DiagnosticLocationBuilder.BuildValueItemLocation(g.Skip(1).FirstOrDefault() ?? g.FirstOrDefault() ?? template)) }).ToList();
                if (counts.Any())
                {
                    var exceptValidation = ValidateProperties.GetValidationProperty(template, ValueValidationType.Exclusive, context.RelevanceContext);
                    if (exceptValidation != null)
                    {
                        var except = Conversion.ConvertToUShort(exceptValidation.Value);
                        // Exclusive caps every option except the one named in its Value at Param
                        // occurrences, or at 1 when Param does not convert. Example: options 3, 3,
                        // 5 and 0 with an Exclusive value of 5 give one report for option 3 with
                        // the arguments 2 and 1. Option 5 is exempt and 0 was already dropped.
                        int maxCount = Conversion.ConvertToInteger(exceptValidation.Param) ?? 1;
                        foreach (var count in counts.Where(c => c.Option != except))
                        {
                            if (count.Count > maxCount && !count.Location.IsValueCreated)
                            {
                                addDiagnoatic(Build(context.CurrentApplicant, exceptValidation.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, exceptValidation.Type), count.Location, count.Count, maxCount));
                            }
                        }
                    }

                    // Each Inclusive rule names one option in Value and its own cap in Param,
                    // defaulting to 1. Rules naming option 0 are dropped. maxInclude is a deferred
                    // query, so Any and Join each run the conversions again.
                    var maxInclude = ValidateProperties.GetValidationProperties(template, ValueValidationType.Inclusive, context.RelevanceContext)
                        .Select(v => new { v, option = Conversion.ConvertToUShort(v.Value) })
                        .Where(a => a.option > byte.MinValue)
                        .Select(a => new { a, maxCount = Conversion.ConvertToInteger(a.v.Param) ?? 1 })
                        .Select(a => new { Option = a.a.option, MaxCount = a.maxCount, Validation = a.a.v });
                    if (maxInclude.Any())
                    {
                        // The inner join keeps only options that are both capped and actually
                        // chosen. Several rules for the same option each produce a row, but only
                        // the first failure reports, because the rows share the group's location.
                        foreach (var count in maxInclude.Join(counts, left => left.Option, right => right.Option, (left, right) => new { left.Option, left.MaxCount, left.Validation, right.Count, right.Location }))
                        {
                            if (count.Count > count.MaxCount && !count.Location.IsValueCreated)
                            {
                                addDiagnoatic(Build(context.CurrentApplicant, count.Validation.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(template.Type, count.Validation.Type), count.Location, count.Count, count.MaxCount));
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region String

        /// <summary>
        /// Checks run in a fixed order: length minimum, length maximum, Equality, regex, check
        /// digit, input format, then string rule. Each check is skipped once an earlier one has
        /// reported at the location. A null string is not checked at all. An empty string still
        /// goes through the length, regex and check-digit steps.
        /// </summary>
        private static void EvaluateStringValueItem(IDDMEvaluationContext context, IValueString value, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (value != null && value.Value != null)
            {
                var val = value.Value;
                var len = val.Length;

                var min = ValidateProperties.GetValidationProperty(value, ValueValidationType.Minimum, context.RelevanceContext);
                if (min != null && !location.IsValueCreated)
                {
                    // Minimum is a length, and the diagnostic carries the whole string and the
                    // limit.
                    int minLen = Conversion.ConvertToInteger(min.Value).Value;
                    if (len < minLen)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, min.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, min.Type), location, val, minLen));
                    }
                }

                var max = ValidateProperties.GetValidationProperty(value, ValueValidationType.Maximum, context.RelevanceContext);
                if (!location.IsValueCreated)
                {
                    // Without a Maximum, the default of 200 applies and DW008 is used. Example: a
                    // 250-character string reports DW008 with the text shortened by
                    // CutLengthyString and the limit 200.
                    int maxLen = max != null ? Conversion.ConvertToInteger(max.Value).Value : _DefaultMaxLength;
                    if (len > maxLen)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, max != null ? max.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, max.Type) : "DW008", location, CutLengthyString(val), maxLen));
                    }
                }

                foreach (var equality in ValidateProperties.GetValidationProperties(value, ValueValidationType.Equality, context.RelevanceContext))
                {
                    if (!location.IsValueCreated)
                    {
                        var equalityVal = Conversion.ConvertToString(equality.Value);
                        // Culture-aware comparison using the invariant culture, which is
                        // case-sensitive, so "ABC" does not equal "abc".
                        if (value.Value.Equals(equalityVal, StringComparison.InvariantCulture))
                        {
                            addDiagnostic(Build(context.CurrentApplicant, equality.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, equality.Type), location, equalityVal));
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                var rx = ValidateProperties.GetValidationProperty(value, ValueValidationType.Rx, context.RelevanceContext);
                if (rx != null && !location.IsValueCreated)
                {
                    var rxVal = Conversion.ConvertToString(rx.Value);
                    // Reports when the string does not match the rule's pattern, with the string
                    // and the pattern as arguments.
                    if (!IsRegexMatchFunction.InvokeImpl(val, rxVal, null))
                    {
                        addDiagnostic(Build(context.CurrentApplicant, rx.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, rx.Type), location, val, rxVal));
                    }
                }

                var chk = ValidateProperties.GetValidationProperty(value, ValueValidationType.Chk, context.RelevanceContext);
                if (chk != null && !location.IsValueCreated)
                {
                    // A Chk value of 10 selects IsValidMod10Function and 11 selects
                    // IsValidMod11Function. Any other number, or a value that does not convert,
                    // counts as valid and reports nothing.
                    var chkVal = Conversion.ConvertToInteger(chk.Value);
                    bool chkValid = true;
                    if (chkVal.HasValue)
                    {
                        switch (chkVal.Value)
                        {
                            case 10:
                                chkValid = IsValidMod10Function.InvokeImpl(val);
                                break;
                            case 11:
                                chkValid = IsValidMod11Function.InvokeImpl(val);
                                break;
                        }
                    }

                    if (!chkValid)
                    {
                        addDiagnostic(Build(context.CurrentApplicant, chk.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, chk.Type), location, val));
                    }
                }

                // Don't test empty strings
                if (!string.IsNullOrWhiteSpace(val) && !location.IsValueCreated)
                {
                    // Input-type formats are only tested on text with at least one non-white-space
                    // character. An input type not listed in the switch keeps typeValid true.
                    bool typeValid = true;
                    switch (value.Input)
                    {
                        case InputType.TextPostal:
                            typeValid = IsValidTextPostalFunction.InvokeImpl(val);
                            break;
                        case InputType.TextSin:
                            // Dashes are removed only for the exact three-groups-of-three form
                            // before the Mod10 check.
                            typeValid = IsValidMod10Function.InvokeImpl(UnformatSin(val));
                            break;
                        case InputType.TextPhone:
                            typeValid = IsValidTextPhoneFunction.InvokeImpl(val);
                            break;
                        case InputType.TextEmail:
                            typeValid = IsValidTextEmailFunction.InvokeImpl(val);
                            break;
                        case InputType.TextUri:
                            typeValid = IsValidTextUrlFunction.InvokeImpl(val);
                            break;
                        case InputType.TextPath:
                            typeValid = IsValidTextPathFunction.InvokeImpl(val);
                            break;
                    }

                    if (!typeValid)
                    {
                        // A format failure uses the default descriptor for the input type, and the
                        // string rule is then not run.
                        addDiagnostic(Build(context.CurrentApplicant, SystemDescriptors.GetStringDefaultDescriptor(value.Input), location, val));
                    }
                    else
                    {
                        // The string rule runs only when the input format check passed and no
                        // earlier check reported at this location.
                        var stringRule = ValidateProperties.GetValidationProperty(value, ValueValidationType.StringRule, context.RelevanceContext);
                        if (stringRule != null && !location.IsValueCreated)
                        {
                            var stringRuleVal = Conversion.ConvertToString(stringRule.Value);
                            if (!IsValidRuleFunction.InvokeImpl(stringRuleVal, val))
                            {
                                addDiagnostic(Build(context.CurrentApplicant, stringRule.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value.Type, stringRule.Type), location, val, stringRuleVal));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// String values have no collective rules; only the cancellation check runs.
        /// </summary>
        private static void EvaluateStringCollectiveRules(IDDMEvaluationContext context, IValueString template, IEnumerable<IValueString> values, Lazy<ILocation> location, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // None
        }

        /// <summary>
        /// Rejoins only an 11-character string that splits on '-' into exactly three 3-character
        /// parts. "123-456-789" becomes "123456789", while "12-3456-789" or null is returned
        /// unchanged.
        /// </summary>
        private static string UnformatSin(string formatted)
        {
            var result = formatted;
            if (formatted != null && formatted.Length == 11)
            {
                var bits = formatted.Split(sinSeparators);
                if (bits.Length == 3 && bits[0].Length == 3 && bits[1].Length == 3 && bits[2].Length == 3)
                {
                    result = string.Format("{0}{1}{2}", bits[0], bits[1], bits[2]);
                }
            }
            return result;
        }

        /// <summary>
        /// Shortens text for diagnostic arguments. It keeps what comes before the first CR, LF or
        /// NUL, cuts that to 67 characters, and appends "..." whenever anything was removed.
        /// Example: "abc\r\ndef" gives "abc...", a 100-character single line gives its first 67
        /// characters plus "...", and null stays null.
        /// </summary>
        private static string CutLengthyString(string s)
        {
            var result = s;
            var maxLen = 67;
            if (result != null)
            {
                var stop = "\r\n\0".ToCharArray();
                result = new string(result.TakeWhile(c => !stop.Contains(c)).ToArray());
                if (result.Length > maxLen)
                {
                    result = result.Substring(0, maxLen);
                }
                // Compares with the original length, so cutting at a line break alone is enough to
                // add the ellipsis.
                if (result.Length < s.Length)
                {
                    result += "...";
                }
            }
            return result;
        }

        #endregion
    }
}
