using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using BRINEMEX.Utilities.Tools.StringMatching;

namespace BRINEMEX.Factory
{
    /// <summary>
    /// Static class of factory methods for use in client logic code.
    /// </summary>
    public static class StructureFactory
    {
        /// <summary>
        /// Creates a live object from a template object.
        /// </summary>
        /// <param name="source">Template object.</param>
        public static IStructureLive Create(Identifier id, IStructureItem source, IEnumerable<IStructureItem> children)
        {
            return new StructureLive(
                id ?? source.ID,
                source.MaxOccurs,
                source.Relevance,
                CopyValuesLive(source.Values),
                source.Expressions,
                source.Rules,
                children ?? null
            );
        }

        /// <summary>
        /// Creates a live object from a template object.
        /// </summary>
        /// <param name="source">Template object.</param>
        public static IStructureLive Create(Identifier id, IStructureItem source, IEnumerable<IStructureItem> children, bool partial = false)
        {
            return new StructureLive(
                id ?? source.ID,
                source.MaxOccurs,
                source.Relevance,
                CopyValuesLive(source.Values),
                partial ? Enumerable.Empty<IExpression>() : source.Expressions,
                source.Rules,
                children ?? null
            );
        }

        /// <summary>
        /// Creates a linked wrapper around a live object.
        /// </summary>
        /// <param name="source">Target object to wrap.</param>
        public static IStructureLive Wrap(IStructureItem source)
        {
            return new StructureWrapper(source);
        }

        /// <summary>
        /// Creates a new live object from a template or other object.
        /// The recurse parameter has limited functionality: can only be used
        /// if sourced from object with template embedded in the wrapper.
        /// </summary>
        /// <param name="source">Template object.</param>
        /// <param name="recurse">If true, copy children objects; if false, they populate in the wrapper.</param>
        public static IStructureLive CopyToLive(IStructureItem source, Identifier id, bool recurse = true)
        {
            if (id == null)
            {
                id = source.ID;
            }

            var item = new StructureLive(id, source.MaxOccurs, source.Relevance, CopyValuesLive(source.Values), source.Expressions, source.Rules);

            if (recurse && source.Children.Any())
            {
                foreach (var childItem in source.Children)
                {
                    // Repeatable template children are wrapped, not copied, so their instances
                    // fill in through the wrapper.
                    if (childItem.Template && childItem.MaxOccurs.HasValue)
                        item.AddChild(new StructureWrapper(childItem));
                    else
                        item.AddChild(CopyToLive(childItem, null));
                }
            }

            // Live-state flags are carried over only when the source is not a template, which
            // means a non-template source must be an IStructureLive.
            if (!source.Template)
            {
                IStructureLive live = source as IStructureLive;

                item.Template = live.Template;
                item.IsVisible = live.IsVisible;
                item.IsRemoved = live.IsRemoved;
                item.IsRelevant = live.IsRelevant;
            }

            return item;
        }

        /// <summary>
        /// Factory method for creating value items. Creation requires parsing
        /// a dynamic input object into a Status object.
        /// </summary>
        /// <param name="type">Input type from input object.</param>
        /// <param name="value">Object value from input object.</param>
        public static IValueItem CreateValue(byte field, InputType type, Object value, IEnumerable<IValidationProperty> props = null)
        {
            switch (EnumFormatter.ValueEnum(type))
            {
                case ValType.Boolean: return new ValueBoolean(field, type, true, true, (Boolean?)value, props);
                case ValType.Date: return new ValueDate(field, type, true, true, (DateTime?)value, props);
                case ValType.Decimal: return new ValueDecimal(field, type, true, true, (Decimal?)value, props);
                case ValType.Float: return new ValueFloat(field, type, true, true, (Double?)value, props);
                case ValType.Integer: return new ValueInteger(field, type, true, true, (Int32?)value, props);
                case ValType.Enum: return new ValueEnum(field, type, true, true, (UInt16?)value, props);
                case ValType.String: return new ValueString(field, type, true, true, (String)value, props);
                // Casts throw InvalidCastException when the object does not match the type the
                // input type maps to.
                default: throw new Exception("Unrecognized value type");
            }
        }

        /// <summary>
        /// Only for use with custom items.
        /// </summary>
        /// <param name="id">Identifier; must have IDT type Custom</param>
        /// <param name="values">Value collection for this item.</param>
        public static IStructureLive CreateCustom(Identifier id, IEnumerable<IValueItem> values)
        {
            return new StructureLive(id, null, null, values != null ? CopyValuesLive(values) : null);
        }

        /// <summary>
        /// Only for use with custom items.
        /// </summary>
        /// <param name="id">Identifier; must have IDT type Custom</param>
        /// <param name="values">Value collection for this item.</param>
        public static IStructureLive CreateCustom(Identifier id, IEnumerable<IValueItem> values, IEnumerable<IExpression> expression, IEnumerable<IValidationProperty> validation, IEnumerable<IStructureItem> children)
        {
            return new StructureLive(id, null, null, values != null ? CopyValuesLive(values) : null, expression, validation, children);
        }

        /// <summary>
        /// Static method for generating a static value-less field for the output data tree.
        /// </summary>
        /// <param name="id">Unique ID for the field.</param>
        /// <param name="values">True if used for a values/like field, false for a section field.</param>
        public static IStructureLive CreateRaw(Identifier id, Boolean values = false, IEnumerable<IStructureItem> children = null)
        {
            return new StructureLive(id, null, null, values ? CopyValuesLive(rawValues) : null, null, null, children);
        }

        public static IStructureLive CreateRaw(String id, Int16? inst = null, Boolean values = false)
        {
            return new StructureLive(IDT.FromSingle(IdentifierType.Item, PartType.Value, PartKey.Zero, id, inst), null, null, values ? CopyValuesLive(rawValues) : null, null, null);
        }

        public static IStructureLive CreateRaw(String id, UInt16? key, String value)
        {

            var item = new StructureLive(IDT.FromSingle(IdentifierType.Item, PartType.Value, PartKey.Zero, id, null), null, null, CopyValuesLive(rawValues));
            // Raw items hold an enum key in value 1 and a text value in value 2.
            item.GetVal(1).Object = key;
            item.GetVal(2).Object = value;

            return item;
        }

        /// <summary>
        /// Creates a structure item from a filing result.
        /// </summary>
        public static IStructureLive CreateFrom(IFilingResult input, Int16? inst = null)
        {
            var item = new StructureLive(IDT.FromString(!String.IsNullOrEmpty(input.Service) ? input.Service : input.Jurisdiction.ToString(), inst), null, null, null, null);
            item.AddChild(new StructureLive(IDT.FromString("Success"), null, null, CopyValuesLive(resultValues, input.Success)));

            item.AddChild(new StructureLive(IDT.FromString("Transmitted"), null, null, CopyValuesLive(stringsValues, input.Type.ToString(), input.Transmitted.ToLocalTime().ToString("f"))));

            if (!String.IsNullOrEmpty(input.Message))
                item.AddChild(new StructureLive(IDT.FromString("Message"), null, null, CopyValuesLive(stringValues, input.Message)));

            if (!String.IsNullOrEmpty(input.Confirmation))
                item.AddChild(new StructureLive(IDT.FromString("Confirmation"), null, null, CopyValuesLive(stringValues, input.Confirmation)));

            if (!String.IsNullOrEmpty(input.Transaction))
                item.AddChild(new StructureLive(IDT.FromString("Transaction"), null, null, CopyValuesLive(stringValues, input.Transaction)));

            if (!String.IsNullOrEmpty(input.Hash))
                item.AddChild(new StructureLive(IDT.FromString("Hash"), null, null, CopyValuesLive(stringValues, input.Hash)));

            if (!String.IsNullOrEmpty(input.CVIndicator))
                item.AddChild(new StructureLive(IDT.FromString("CVIndicator"), null, null, CopyValuesLive(stringValues, input.CVIndicator)));

            var errors = new StructureLive(IDT.FromString("Errors"), null, null, null);
            Int16 idx = 0;

            foreach (var key in input.ErrorCodes.Keys)
            {
                var error = new StructureLive(IDT.FromString("Error", ++idx), null, null, CopyValuesLive(stringsValues));
                error.GetVal(1).Object = key;
                error.GetVal(2).Object = input.ErrorCodes[key];

                errors.AddChild(error);
            }

            item.AddChild(errors);

            return item;
        }

        /// <summary>
        /// Clones a structure collection as readonly instances, i.e. using Create() methods.
        /// </summary>
        public static IEnumerable<IStructureItem> ReadonlyCollection(IEnumerable<IStructureItem> source)
        {
            var items = new List<IStructureItem>();

            foreach (var item in source)
                items.Add(new StructureItem(item.ID, item.MaxOccurs, item.Relevance, ReadonlyCollection(item.Children), ReadonlyValues(item.Values), item.Expressions, item.Rules));

            return items;
        }

        /// <summary>
        /// Clones a value collection as readonly instances, using strong types.
        /// </summary>
        public static IEnumerable<IValueItem> ReadonlyValues(IEnumerable<IValueItem> source)
        {
            var items = new List<IValueItem>();

            foreach (var item in source)
                items.Add(CopyValueItem(item));

            return items;
        }

        private static IValueItem CopyValueItem(IValueItem source)
        {
            switch (source.Type)
            {
                case ValType.Boolean: return new ValueBoolean(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueBoolean).Value, source.Validation);
                case ValType.Date: return new ValueDate(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueDate).Value, source.Validation);
                case ValType.Decimal: return new ValueDecimal(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueDecimal).Value, source.Validation);
                case ValType.Float: return new ValueFloat(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueFloat).Value, source.Validation);
                case ValType.Integer: return new ValueInteger(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueInteger).Value, source.Validation);
                case ValType.Enum: return new ValueEnum(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueEnum).Value, source.Validation);
                case ValType.String: return new ValueString(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueString).Value, source.Validation);
                default: throw new Exception("Unrecognized value type: " + source.Type.ToString());
            }
        }

        public static IEnumerable<IValidationProperty> PropertyCollection(params ValueValidationType[] types)
        {
            var props = new List<IValidationProperty>();

            foreach (var type in types)
                props.Add(new ValidationProperty(type, null, null, null, null));

            return props.ToArray();
        }

        public static void MergeSessionAndUpdate(IStructureHelper dataHelper, IEnumerable<IStructureData> update)
        {
            if (update != null)
                foreach (IStructureData item in update)
                    RecurseUpdate(dataHelper, item, IDT.CompareIdentPart(item.GetID, PartKey.Key, ReservedKeywordID.NOTES_GROUP));
        }

        /// <summary>
        /// Items with instance 0 are templates and are skipped unless raw. Items without a key part
        /// are always ignored.
        /// </summary>
        private static void RecurseUpdate(IStructureHelper parentContainer, IStructureData update, Boolean raw = false)
        {
            // The instance is compared as a nullable integer, so a missing instance is not treated
            // as 0.
            if (!raw && 0 == update.GetID.Instance)
                return;

            if (!IDT.HasPart(update.GetID, PartKey.Key))
                return;

            IStructureHelper child = null;

            {
                var keyContainer = parentContainer.FindKeyword(q => IDT.Compare(q.ID, update.GetID)) as IStructureLive;

                if (keyContainer != null)
                    child = keyContainer.Link;
            }

            if (child != null)
            {
                // Existing items only have their removed flag synced. An unknown raw item is
                // created fresh, and any other unknown item is duplicated from its template, in
                // both cases unless the update removes it.
                if (update.GetIsRemoved)
                    child.SetProperty(ExpressionProperty.IsRemoved, true, true);
                else if (child.Link.IsRemoved)
                    child.SetProperty(ExpressionProperty.IsRemoved, false, true);
            }
            else
                if (raw)
            {
                if (update.GetIsRemoved)
                    return;

                var keyword = CreateRaw(update.GetID, update.GetValues != null && update.GetValues.Any());

                parentContainer.BindKeyword(keyword);

                child = keyword.Link;
            }
            else
            {
                if (update.GetIsRemoved)
                    return;

                // The template lookup is assumed to succeed; a null template would fail on
                // DuplicateKeyword or TocLinks.
                var template = parentContainer.FindKeyword(q => IDT.CompareTemplate(q.ID, update.GetID, true)) as IStructureLive;
                var keyword = parentContainer.DuplicateKeyword(template, update.GetID);

                child = keyword.Link;
                keyword.Page = update.GetPage;

                // The duplicate is added to every table-of-contents entry of its template so it
                // shows up where the template does.
                foreach (var tocObj in template.TocLinks)
                    tocObj.AddReference(keyword);
            }

            if (update.GetChildren != null)
                foreach (IStructureData itm in update.GetChildren)
                    RecurseUpdate(child, itm, raw);

            if (update.GetValues != null)
                foreach (IValueData valObj in update.GetValues)
                {
                    var valLive = child.Link.GetVal(valObj.ID);

                    // Values are written only when their string differs, so unchanged values do
                    // not raise change notifications.
                    if (valLive != null && valObj.Value != valLive.ObjectString)
                        valLive.Link.SetProperty(ExpressionProperty.Value, valObj.Value, true);
                }

            if (update.GetNotes != null)
                foreach (IStructureNote noteObj in update.GetNotes)
                {
                    // Notes are matched by creation time. An unmatched note is added, while a
                    // matched one has its editable fields overwritten, and a change is signalled
                    // either way.
                    var live = child.Link.Notes.FirstOrDefault(q => q.DateCreated == noteObj.DateCreated);

                    if (live == null)
                        child.Link.AddNote(noteObj);
                    else
                    {
                        live.DateModified = noteObj.DateModified;
                        live.Flag = noteObj.Flag;
                        live.IsRemoved = noteObj.IsRemoved;
                        live.ModifiedBy = noteObj.ModifiedBy;
                        live.Note = noteObj.Note;
                    }

                    child.NoteChanged(noteObj.DateCreated);
                }
        }

        /// <summary>
        /// Apply dirty check to input alongside current clientside session.
        /// </summary>
        public static void SetSessionDirty(IStructureHelper dataHelper, IEnumerable<IStructureData> update)
        {
            if (update != null)
                foreach (IStructureData item in update)
                    RecurseDirty(dataHelper, item);
        }

        /// <summary>
        /// Apply dirty check to matching subset of clientside session.
        /// </summary>
        private static void RecurseDirty(IStructureHelper parentContainer, IStructureData update)
        {
            // Unlike the merge, unknown items are skipped, and SetDirty runs after the children so
            // the whole matched subtree is marked.
            if (0 == update.GetID.Instance)
                return;

            if (!IDT.HasPart(update.GetID, PartKey.Key))
                return;

            IStructureHelper child = null;

            {
                var keyContainer = parentContainer.FindKeyword(q => IDT.Compare(q.ID, update.GetID)) as IStructureLive;

                if (keyContainer != null)
                    child = keyContainer.Link;
            }

            if (child != null)
            {
                if (update.GetIsRemoved)
                    child.SetProperty(ExpressionProperty.IsRemoved, true, true);
                else if (child.Link.IsRemoved)
                    child.SetProperty(ExpressionProperty.IsRemoved, false, true);
            }
            else return; // only used  for dirty check, addition by external code is ignored

            if (update.GetChildren != null && update.GetChildren.Any())
                foreach (IStructureData itm in update.GetChildren)
                    RecurseDirty(child, itm);

            child.SetDirty();
        }

        /// <summary>
        /// Copies a recursive collection of template objects from another source
        /// to create a new live object. The recursion is the method's sole benefit.
        /// </summary>
        /// <param name="source">Template object.</param>
        public static IStructureLive CopyToLive(IStructureItem source)
        {
            var item = new StructureLive(source.ID, source.MaxOccurs, source.Relevance, CopyValuesLive(source.Values), source.Expressions, source.Rules);

            foreach (var childItem in source.Children)
                item.AddChild(CopyToLive(childItem));

            return item;
        }

        /// <summary>
        /// Values pair with template values by position, and missing trailing values leave the
        /// template defaults. ElementAt rereads the source each time, so a lazy source is
        /// enumerated repeatedly.
        /// </summary>
        public static IEnumerable<IValueLive> CopyValuesLive(IEnumerable<IValueItem> source, params Object[] values)
        {
            Int32 count = source.Count();
            var items = new IValueLive[count];

            for (Int32 i = 0; i < count; i++)
                items[i] = CopyValueLive(source.ElementAt(i), values.Length > i ? values[i] : null);

            return items;
        }

        public static IValueLive CopyValueLive(IValueItem source, Object val = null)
        {
            IValueLive item = null;

            switch (source.Type)
            {
                case ValType.Boolean: item = new ValueLiveBoolean(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueBoolean).Value, source.Validation); break;
                case ValType.Date: item = new ValueLiveDate(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueDate).Value, source.Validation); break;
                case ValType.Decimal: item = new ValueLiveDecimal(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueDecimal).Value, source.Validation); break;
                case ValType.Float: item = new ValueLiveFloat(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueFloat).Value, source.Validation); break;
                case ValType.Integer: item = new ValueLiveInteger(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueInteger).Value, source.Validation); break;
                case ValType.Enum: item = new ValueLiveEnum(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueEnum).Value, source.Validation); break;
                case ValType.String: item = new ValueLiveString(source.ID, source.Input, source.IsEnabled, source.IsVisible, (source as IValueString).Value, source.Validation); break;
                default: throw new Exception("Unrecognized value type: " + source.Type.ToString());
            }

            // Only a non-null value overrides the template, so null cannot be used to clear a
            // copied value.
            if (val != null)
                item.Object = val;

            return item;
        }

        public static IValueLive AnyValueParam(ValType val, Byte id, InputType type, Boolean enabled, Boolean visible, Object value, IEnumerable<IValidationProperty> validation)
        {
            switch (val)
            {
                case ValType.Boolean: return new ValueLiveBoolean(id, type, enabled, visible, Conversion.ConvertToBooleanNull(value), validation);
                case ValType.Date: return new ValueLiveDate(id, type, enabled, visible, Conversion.ConvertToDateNull(value), validation);
                case ValType.Decimal: return new ValueLiveDecimal(id, type, enabled, visible, Conversion.ConvertToDecimal(value), validation);
                case ValType.Float: return new ValueLiveFloat(id, type, enabled, visible, Conversion.ConvertToFloat(value), validation);
                case ValType.Integer: return new ValueLiveInteger(id, type, enabled, visible, Conversion.ConvertToInteger(value), validation);
                case ValType.Enum: return new ValueLiveEnum(id, type, enabled, visible, Conversion.ConvertToUShort(value), validation);
                case ValType.String: return new ValueLiveString(id, type, enabled, visible, Conversion.ConvertToString(value), validation);
                default: throw new Exception("Unrecognized value type: " + val.ToString());
            }
        }
		
#if STRUCTURE_INTEGRATION // obsolete, replaced by 021 StructureIntegration, called by nothing; needs a missing SmartMatchKeyValueEnumerator
		[Obsolete("Replaced by BRINEMEX.IO.DataIntegration.StructureIntegration.IntegrateData()")]
		public static IEnumerable<IStructureData> IntegrateData(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			// Only items carrying a T part take part; null inputs are treated as empty.
			var xLhs = (lhs ?? Enumerable.Empty<IStructureItem>()).Where(x => IDT.HasPart(x.ID, PartKey.T)).ToList();

			Func<IStructureItem, Boolean> isSelected = x =>
			{
				if (integrationContext.SelectionOnly)
				{
					// In selection-only mode an item is imported only when a descendant keyed 9925
					// has value 50 converting to true; a missing or unconvertible value counts as
					// not selected.
					return Conversion.ConvertToBooleanNull(FindValue(GetDescendantsAndSelfBreadthFirst(x), y => IDT.CompareIdentPart(y.ID, PartKey.Key, 9925), y => y.ID == 50)) ?? false;
				}
				else
				{
					return DataUtility.HasAnyData(x);
				}
			};

			var xRhs = (rhs ?? Enumerable.Empty<IStructureItem>()).Where(x => IDT.HasPart(x.ID, PartKey.T)).Where(x => isSelected(x)).ToList();

			return Integrate(xLhs, xRhs, integrationContext, PartKey.T, PartKey.Key, PartKey.Instance).ToList();
		}

		private static IEnumerable<IStructureData> Integrate(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext, params PartKey[] parts)
		{
			var data = new List<IStructureData>();

			if (lhs != null && lhs.Any())
			{
				if (rhs != null && rhs.Any())
				{
					if (parts.Length > 0)
					{
						// Items are grouped by the first part key and recursion moves on to the
						// next one. When no part keys remain, matching is done item by item.
						var lhsGroups = lhs.ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.ID, parts[0])));
                        var rhsGroups = rhs.ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.ID, parts[0])));

						foreach (var group in lhsGroups)
						{
							data.AddRange(Integrate(group, rhsGroups[group.Key], integrationContext, parts.Skip(1).ToArray()));
						}

						// copy items which don't exist on the left side
						foreach (var group in rhsGroups.Where(x => !lhsGroups.Contains(x.Key)))
						{
							data.AddRange(_CopyData(group, integrationContext, false));
						}
					}
					else
					{
						data.AddRange(IntegrateAtomic(lhs, rhs, integrationContext));
					}
				}
			}
			else
			{
				if (rhs != null && rhs.Any())
				{
					data.AddRange(_CopyData(rhs, integrationContext, isLhs: false));
				}
			}

			return data;
		}

        private static IEnumerable<IStructureData> IntegrateAtomic(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
        {
			var data = new List<IStructureData>();

			if (lhs != null && lhs.Any())
			{
                #region Smart Matching
				if (rhs != null && rhs.Any())
				{
					Func<IEnumerable<IStructureItem>, IEnumerable<IStructureItem>, IDataIntegrationContext, IEnumerable<IStructureData>> _integrate = IntegrateReplace;

					Func<IStructureItem, String> getKey = GetPrimaryKey;

					// If any earlier successful integration event differs from the current one,
					// blending is used, so the import merges into existing data instead of
					// replacing it. Otherwise the form number picks a strategy, and replacement is
					// the default.
					if (integrationContext.PreviouslySuccessfulIntegrationEvents.Any(x => x != integrationContext.CurrentIntegrationEvent))
					{
						_integrate = IntegrateBlend;
					}
					else 
					{
						var xForm = Conversion.ConvertToInteger(IDT.GetVal(lhs.First().ID, PartKey.T));
						if (xForm.HasValue)
						{
							switch (xForm.Value)
							{
								case 107:
									_integrate = Integrate107;
									getKey = GetKey107;
									break;
								case 11:
								case 16:
								case 137:
									_integrate = Integrate107;
									// These forms use the 107 blend but give every item the same
									// empty key, so all items fall into one group and are paired
									// by the match scores alone.
									getKey = x => String.Empty;
									break;
							}
						}
					}

					// Perform integration
					{
						// Imported indexes are shifted past the left-hand count so left and right
						// entries keep distinct, ordered indexes inside a shared group.
						Int32 offsetRight = lhs.Count();

						// Left and imported items are grouped by key with a fuzzy comparer, so
						// keys that differ only slightly, or only in case, accents or whitespace,
						// land in the same group.
						foreach (var groupPair in lhs.Select((x, index) => new SmartMatchKeyValueEnumerator<String, Int32, IStructureItem, Boolean>(getKey(x), index, x, true)).Concat(rhs.Select((x, index) => new SmartMatchKeyValueEnumerator<String, Int32, IStructureItem, Boolean>(getKey(x), index + offsetRight, x, false))).ToLookup(kvp => kvp.Key, new LevenshteinDistanceEqualityComparer(_StringMatchingOptions)))
						{
							var keyLookup = groupPair.ToLookup(kvp => kvp.IsLeft);

							// Only groups holding both sides are integrated; a group with
							// left-hand items alone produces nothing, and one with imported items
							// alone is copied in as new data.
							if (keyLookup.Count > 1)
							{
								data.AddRange(_integrate(
									keyLookup[true].OrderBy(kvp => kvp.Index).Select(kvp => kvp.Item),
									keyLookup[false].OrderBy(kvp => kvp.Index).Select(kvp => kvp.Item),
									integrationContext
								));
							}
							else if (keyLookup[false].Any())
							{
								data.AddRange(_CopyData(keyLookup[false].Select(kvp => kvp.Item), integrationContext, isLhs: false));
							}
						}
					}
				}
				#endregion Smart Matching
			}
			else
			{
				if (rhs != null && rhs.Any())
					data.AddRange(_CopyData(rhs, integrationContext, isLhs: false));
			}

			return data;
        }

        private static IEnumerable<IStructureData> IntegrateBlend(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
        {
			var xLhs = DataPort.ExportStructures(lhs);
			var xRhs = _CopyData(rhs, integrationContext, isLhs: false).OfType<xData>().ToList();
			return IntegrateBlend(xLhs, xRhs, integrationContext);
		}
		
		private static IEnumerable<xData> IntegrateBlend(List<xData> xLhs, List<xData> xRhs, IDataIntegrationContext integrationContext)
		{
			var data = new List<xData>();

			if (xLhs.Any())
			{
				#region Smart Matching
				if (xRhs.Any())
				{
					var matches = new List<SmartMatchResult<xData>>();

					// A null item or null ID counts as a template, as does an explicit instance of
					// 0; items with no instance count as personal and take part in matching.
					Predicate<xData> _IsTemplate = x => x == null ||  x.ID == null || x.ID.Instance.HasValue && x.ID.Instance.Value == 0;

					var personalXs = xLhs.Where(x => !_IsTemplate(x)).ToList();

					// Imported instances are made negative so a matched item can be told apart
					// from an unmatched one: only a negative instance is taken over from the
					// left-hand match, and it then stops being negative. Example: an imported
					// instance of 3 becomes -3.
					xRhs.ForEach(x => 
					{
						if (x.ID.Instance.HasValue)
						{
							x.ID.Instance = (Int16)(-1 * Math.Abs(x.ID.Instance.Value));
						}
					});

					for (Int32 i = 0; i < personalXs.Count; ++i)
					{
						for (Int32 j = 0; j < xRhs.Count; ++j)
						{
							matches.Add(CalculateMatch(personalXs[i], xRhs[j]));
						}
					}

					var mergedLeft = new HashSet<xData>(new LambdaEqualityComparer<xData>((x, y) => ReferenceEquals(x, y), x => RuntimeHelpers.GetHashCode(x)));

					// The strongest matches are applied first, by item count and then by value
					// count, so each imported item is consumed by its best left-hand partner and
					// weaker pairings for it are skipped once it is flagged removed.
					foreach (var match in matches.Where(x => x.Success).OrderByDescending(x => x.ItemMatch).ThenByDescending(x => x.ValueMatch))
					{
						if (!match.Item2.IsRemoved)
						{
							if (match.Item2.ID.Instance.HasValue)
							{
								// A non-negative instance here means this imported item already
								// took a left-hand instance from an earlier, stronger match, so it
								// is not merged again.
								if ((Int32?)match.Item2.ID.Instance < 0 && mergedLeft.Add(match.Item1))
								{
									match.Item2.ID.Instance = match.Item1.ID.Instance;
									// Merged children not already in the left-hand list are
									// appended rather than replacing it, so left-hand children
									// stay alongside the blended result.
									var blended = IntegrateBlend(match.Item1.Children, match.Item2.Children, integrationContext);
									match.Item1.Children.AddRange(blended.Where(x => !match.Item1.Children.Any(y => ReferenceEquals(x, y))).ToList());
									match.Item1.Values = IntegrateBlend(match.Item1.Values, match.Item2.Values, integrationContext).ToList();
									data.Add(match.Item1);
									match.Item2.IsRemoved = true;
								}
							}
							else
							{
								match.Item1.Values = IntegrateBlend(match.Item1.Values, match.Item2.Values, integrationContext).ToList();
								data.Add(match.Item1);
								match.Item2.IsRemoved = true;
							}
						}
					}

					// Imported items that matched nothing are passed through as new items with
					// their negative instances.
					data.AddRange(xRhs.Where(x => !x.IsRemoved));
				}
				#endregion Smart Matching
			}
			else if (xRhs.Any())
			{
				data.AddRange(xRhs);
			}

			return data;
		}
		
		private static IEnumerable<xVal> IntegrateBlend(List<xVal> xLhs, List<xVal> xRhs, IDataIntegrationContext integrationContext)
		{
			// Values are keyed by value ID; the left-hand list must not hold duplicate IDs or
			// ToDictionary throws.
			var data = xLhs.ToDictionary(x => x.ID);

			var currentIntegrationEvent = integrationContext.CurrentIntegrationEvent;

			foreach (var xVal in xRhs)
			{
				var id = xVal.ID;

				xVal existingVal;

				// An imported value is taken when the left has no value with that ID or the left
				// value is null. A non-null left value is kept unless the rules below apply.
				if (!data.TryGetValue(id, out existingVal))
				{

					data.Add(id, xVal);

				}
				else if (existingVal.Value == null)
				{

					data[id] = xVal;

				}
				else if (id < (Byte)100)
				{
					if (currentIntegrationEvent == EventType.PostBulkWorksheetData)
					{
						data[id] = xVal;
					}
				}
				else if (id == (Byte)111)
				{
					if (currentIntegrationEvent == EventType.PostUploadEventForYear)
					{
						data[id] = xVal;
					}
				}
			}

			return data.Values;
		}

        private static SmartMatchResult<xData> CalculateMatch(xData item1, xData item2)
        {
            var result = new SmartMatchResult<xData>(item1, item2, 0, 0);

            var records1 = new List<SmartMatchResult<xData>>();

            // A pair fails on differing identifier parts, either side being removed, or differing
            // pages. Scores are summed only over successful child or value pairs, so an item with
            // children never scores against one without.
            if (!IDT.CompareParts(item1.GetID, item2.GetID))
            {
                result.Success = false;
            }
            else if (item1.IsRemoved || item2.IsRemoved)
            {
                result.Success = false;
            }
            else if (!String.Equals(item1.Page, item2.Page))
            {
                result.Success = false;
            }
            else if (item1.Children.Any())
            {
                if (item2.Children.Any())
                {
                    for (Int32 i = 0; i < item1.Children.Count; ++i)
                    {
                        for (Int32 j = 0; j < item2.Children.Count; ++j)
                        {
                            records1.Add(CalculateMatch(item1.Children[i], item2.Children[j]));
                        }
                    }

                    result.ItemMatch = records1.Where(x => x.Success).Sum(x => x.ItemMatch);
                    result.ValueMatch = records1.Where(x => x.Success).Sum(x => x.ValueMatch);
                }
            }
            else if (!item2.Children.Any())
            {
                var records2 = new List<SmartMatchResult<xVal>>();

                for (Int32 i = 0; i < item1.Values.Count; ++i)
                {
                    for (Int32 j = 0; j < item2.Values.Count; ++j)
                    {
                        records2.Add(CalculateMatch(item1.Values[i], item2.Values[j]));
                    }
                }

                result.ItemMatch = records2.Where(x => x.Success).Sum(x => x.ItemMatch);
                result.ValueMatch = records2.Where(x => x.Success).Sum(x => x.ValueMatch);
            }

            return result;
        }

        private static SmartMatchResult<xVal> CalculateMatch(xVal item1, xVal item2)
        {
            var result = new SmartMatchResult<xVal>(item1, item2, 0, 0);

            // Any value pair with equal ID and type adds 1 to the item count. Only enum and string
            // values can add to the value count, with strings compared by Levenshtein distance
            // using the shared accent, case and whitespace options.
            if (item1.ID != item2.ID || item1.Type != item2.Type)
            {
                result.Success = false;
            }
            else
            {
				result.ItemMatch = 1;

				switch (item2.Type)
				{
					case ValType.Enum:
					{
						result.ValueMatch = item1.Value == item2.Value ? 1 : 0;
						break;
					}
					case ValType.String:
					{
						var comparer = new LevenshteinDistanceEqualityComparer(_StringMatchingOptions);

						result.ValueMatch = comparer.Equals((String)item1.Value, (String)item2.Value) ? 1 : 0;
						break;
					}
				}
            }

            return result;
        }

		private static IEnumerable<IStructureData> IntegrateReplace(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			var data = new List<IStructureData>();

			data.AddRange(_CopyDataForRemoval(lhs));

			data.AddRange(_CopyData(rhs, integrationContext, isLhs: false));

			return data;
		}

        private static IEnumerable<IStructureData> Integrate107(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
        {
            var xLhs = DataPort.ExportStructures(lhs);
            var xRhs = _CopyData(rhs, integrationContext, isLhs: false).OfType<xData>().ToList();
            return IntegrateBlend107(xLhs, xRhs, integrationContext);
        }

        private static IEnumerable<xData> IntegrateBlend107(List<xData> xLhs, List<xData> xRhs, IDataIntegrationContext integrationContext)
        {
            var data = new List<xData>();

            if (xLhs.Any())
            {
                #region Smart Matching
                if (xRhs.Any())
                {
                    // For bulk worksheet posts, the first imported item keyed 13406 gets an extra
                    // value part appended to its ID, which makes its identifier differ from items
                    // without it during part comparison.
                    if (integrationContext.CurrentIntegrationEvent == EventType.PostBulkWorksheetData)
                    {
                        var xFull = xRhs.FirstOrDefault(x => IDT.CompareIdentPart(x.ID, PartKey.Key, 13406));
                        if (xFull != null)
                        {
                            xFull.ID.Parts.Add(new xIdentifierPart { Key = PartKey.Zero, Type = PartType.Value, Val = "K13406-UCA" });
                        }
                    }

                    var matches = new List<SmartMatchResult<xData>>();

                    Predicate<xData> _IsTemplate = x => x == null ||  x.ID == null || x.ID.Instance.HasValue && x.ID.Instance.Value == 0;

                    var personalXs = xLhs.Where(x => !_IsTemplate(x)).ToList();

                    xRhs.ForEach(x => 
                    {
                        if (x.ID.Instance.HasValue)
                        {
                            x.ID.Instance = (Int16)(-1 * Math.Abs(x.ID.Instance.Value));
                        }
                    });

                    for (Int32 i = 0; i < personalXs.Count; ++i)
                    {
                        for (Int32 j = 0; j < xRhs.Count; ++j)
                        {
                            matches.Add(CalculateMatch107(personalXs[i], xRhs[j]));
                        }
                    }

                    // Reference identity is used so that two distinct items that compare equal are
                    // still both added, while the same instance is never added twice.
                    var alreadyAdded = new HashSet<xData>(new LambdaEqualityComparer<xData>((x, y) => ReferenceEquals(x, y), x => RuntimeHelpers.GetHashCode(x)));

                    foreach (var match in matches.Where(x => x.Success).OrderByDescending(x => x.ItemMatch).ThenByDescending(x => x.ValueMatch))
                    {
                        if (!match.Item2.IsRemoved)
                        {
                            if (match.Item2.ID.Instance.HasValue)
                            {
                                if ((Int32?)match.Item2.ID.Instance < 0)
                                {
                                    match.Item2.ID.Instance = match.Item1.ID.Instance;
                                    match.Item1.Children = IntegrateBlend107(match.Item1.Children, match.Item2.Children, integrationContext).OfType<xData>().ToList();
                                    match.Item1.Values = IntegrateBlend(match.Item1.Values, match.Item2.Values, integrationContext).ToList();
                                    data.Add(match.Item1);
                                        alreadyAdded.Add(match.Item1);
                                    match.Item2.IsRemoved = true;
                                }
                            }
                            else if (match.Item1.Children.Any())
                            {
                                match.Item1.Children = IntegrateBlend107(match.Item1.Children, match.Item2.Children, integrationContext).OfType<xData>().ToList();
                                match.Item1.Values = IntegrateBlend(match.Item1.Values, match.Item2.Values, integrationContext).ToList();
                                data.Add(match.Item1);
                                    alreadyAdded.Add(match.Item1);
                                match.Item2.IsRemoved = true;
                            }
                            else
                            {
                                match.Item1.Values = IntegrateBlend(match.Item1.Values, match.Item2.Values, integrationContext).ToList();
                                data.Add(match.Item1);
                                    alreadyAdded.Add(match.Item1);
                                match.Item2.IsRemoved = true;
                            }
                        }
                    }

                    // Left and imported items not yet added and not flagged removed are appended,
                    // so unmatched left-hand items are kept as well as unmatched imported ones.
                    foreach (var x in xLhs.Concat(xRhs))
                    {
                        if (!x.IsRemoved && alreadyAdded.Add(x))
                        {
                            data.Add(x);
                        }
                    }
                }
                #endregion Smart Matching
            }
            else if (xRhs.Any())
            {
                data.AddRange(xRhs);
            }

            return data;
        }

        private static SmartMatchResult<xData> CalculateMatch107(xData item1, xData item2)
        {
            // Form 54 items also need their 15479 string values to match within the fuzzy
            // comparison; a failure here cancels the base match even when the score was positive.
            var result = CalculateMatch(item1, item2);

            if (result.Success)
            {
                var keyword1 = Conversion.ConvertToInteger(IDT.GetVal(item1.ID, PartKey.T));

                if (keyword1.HasValue && keyword1.Value == 54)
                {
                    var keyword2 = Conversion.ConvertToInteger(IDT.GetVal(item2.ID, PartKey.T));

                    if (keyword2.HasValue && keyword2.Value == 54)
                    {
                        var name1 = Conversion.ConvertToString(FindValue(GetDescendantsAndSelfBreadthFirst((IStructureData)item1), x => IDT.CompareIdentPart(x.GetID, PartKey.Key, 15479), x => x.Type == ValType.String));
                        var name2 = Conversion.ConvertToString(FindValue(GetDescendantsAndSelfBreadthFirst((IStructureData)item2), x => IDT.CompareIdentPart(x.GetID, PartKey.Key, 15479), x => x.Type == ValType.String));

                        var comparer = new LevenshteinDistanceEqualityComparer(_StringMatchingOptions);

                        result.Success = comparer.Equals(name1, name2);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the string of the first value flagged as a primary key, with a setting of 1,
        /// searching the item's own values first and then its children depth-first. Returns null
        /// when none is found.
        /// </summary>
        public static String GetPrimaryKey(IStructureItem item)
        {
            var key = default(String);

            if (item != null)
            {
                foreach (var xVal in item.Values)
                {
                    if (null != xVal.Validation)
                    {
                        foreach (var xProp in xVal.Validation)
                        {
                            if (xProp.Type == ValueValidationType.IsPrimaryKey)
                            {
                                if (1 == Conversion.ConvertToInteger(xProp.Value))
                                {
                                    key = xVal.ObjectString;
                                    break;
                                }
                            }
                        }
                    }

                    if (null != key)
                        break;
                }

                if (null == key)
                {
                    foreach (var childItem in item.Children)
                    {
                        key = GetPrimaryKey(childItem);

                        if (null != key)
                            break;
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// Like GetPrimaryKey, but searches only one level of children instead of recursing.
        /// </summary>
        private static String GetKey107(IStructureItem item)
        {
            var key = default(String);

            if (item != null)
            {
                foreach (var xVal in item.Values)
                {
                    if (null != xVal.Validation)
                    {
                        foreach (var xProp in xVal.Validation)
                        {
                            if (xProp.Type == ValueValidationType.IsPrimaryKey)
                            {
                                if (1 == Conversion.ConvertToInteger(xProp.Value))
                                {
                                    key = xVal.ObjectString;
                                    break;
                                }
                            }
                        }
                    }

                    if (null != key)
                        break;
                }

                if (null == key)
                {
                    foreach (var childItem in item.Children)
                    {
                        foreach (var xVal in childItem.Values)
                        {
                            if (null != xVal.Validation)
                            {
                                foreach (var xProp in xVal.Validation)
                                {
                                    if (xProp.Type == ValueValidationType.IsPrimaryKey)
                                    {
                                        if (1 == Conversion.ConvertToInteger(xProp.Value))
                                        {
                                            key = xVal.ObjectString;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (null != key)
                                break;
                        }

                        if (null != key)
                            break;
                    }
                }
            }

            return key;
        }

        public class SmartMatchResult<ItemType>
            where ItemType : class
        {
            public SmartMatchResult(ItemType item1, ItemType item2, Int32 itemMatch, Int32 valueMatch)
            {
                this.Item1 = item1;
                this.Item2 = item2;
                this.ItemMatch = itemMatch;
                this.ValueMatch = valueMatch;
                this.Success = true;
            }

            public Boolean Success { get; set; }

            public ItemType Item1 { get; private set; }

            public ItemType Item2 { get; private set; }

            public Int32 ItemMatch { get; set; }

            public Int32 ValueMatch { get; set; }
        }

		private static IEnumerable<IStructureData> _CopyData(IEnumerable<IStructureItem> items, IDataIntegrationContext integrationContext, Boolean isLhs = true)
		{
			// Null items or context throw even for the left-hand side. A left-hand call always
			// returns an empty list because only imported data is copied.
			if (items == null || integrationContext == null) throw new ArgumentNullException();
			if (isLhs) { return Enumerable.Empty<IStructureData>(); }

			var xReturns = DataPort.ExportStructures(items ?? Enumerable.Empty<IStructureItem>());

			if (xReturns.Any())
			{
				Boolean isMunicipal = integrationContext.RelevanceContext.Jurisdictions.Contains(TaxJurisdiction.MUNI);

				xData xExtraBranch = null;

				foreach (var xReturn in xReturns)
				{
					// The 9925/60 value read here is used later by case 92 part 30 and part 31.
					var validationType = Conversion.ConvertToUShort(FindValue((IEnumerable<IStructureData>)xReturn.Children, x => IDT.CompareIdentPart(x.GetID, PartKey.Key, 9925), x => x.ID == 60));

					var keyword = Conversion.ConvertToInteger(IDT.GetVal(xReturn.ID, PartKey.T));

					if (keyword.HasValue)
					{
						switch (keyword.Value)
						{
							case 1:
							{
								var selection = Conversion.ConvertToUShort(FindValue(xReturn.GetChildren, x => IDT.CompareIdentPart(x.GetID, PartKey.Key, 12469)));

								// The worksheet is used when selection 12469 equals 1 or when the
								// import is a yearly upload.
								var useWorksheet = selection == 1 || integrationContext.CurrentIntegrationEvent == EventType.PostUploadEventForYear;

								var rptItem = xReturn.Children.FirstOrDefault(x =>  
									!x.IsRemoved
								&&  IDT.CompareIdentPart(x.ID, PartKey.Key, 13908)
								);

								var manItem = xReturn.Children.FirstOrDefault(x => 
									!x.IsRemoved
								&&  IDT.CompareIdentPart(x.ID, PartKey.Key, 13096)
								);

								var rptOption = rptItem != null ? rptItem.Values.FirstOrDefault(x => x.Type == ValType.Decimal && x.ID <= (Byte)2) : null;

								var manOption = manItem != null ? manItem.Values.FirstOrDefault(x => x.Type == ValType.Decimal && x.ID <= (Byte)2) : null;
								
								var rptVal = rptOption != null ? Conversion.ConvertToDecimal(rptOption.Value) : null;

								var manVal = manOption != null ? Conversion.ConvertToDecimal(manOption.Value) : null;

								var isResource = rptVal.HasValue && rptVal.Value > 0;

								// When both amounts are present, the zero-valued branch is
								// dropped. When both are zero, the choice between worksheet and
								// manual decides which is dropped and whether the return counts as
								// resource.
								if ( 
									rptVal.HasValue 
								&&	manVal.HasValue 
								)
								{
									if ( rptVal.Value == 0 && manVal.Value > 0 )
									{
										rptItem.IsRemoved = true;
										xReturn.Children.Remove(rptItem);
									}
									else if ( rptVal.Value > 0 && manVal.Value == 0 )
									{
										manItem.IsRemoved = true;
										xReturn.Children.Remove(manItem);
									}
									else if ( rptVal.Value == 0 && manVal.Value == 0 )
									{
										if ( useWorksheet )
										{
											rptItem.IsRemoved = true;
											xReturn.Children.Remove(rptItem);
											isResource = false;
										}
										else
										{
											manItem.IsRemoved = true;
											xReturn.Children.Remove(manItem);
											isResource = true;
										}
									}
								}

								// The page is chosen from municipal scope, worksheet use and
								// resource status. Example: a non-municipal worksheet return with
								// a report amount of 0 goes to G1FQ.
								if (isMunicipal)
								{
									if ( useWorksheet )
									{
										xReturn.Page = isResource ? "G1CPP" : "G1";
									}
									else
									{
										xReturn.Page = "G1F";
									}
								}
								else
								{
									if ( useWorksheet )
									{
										xReturn.Page = isResource ? "G1CPP" : "G1FQ";
									}
									else
									{
										xReturn.Page = "G1F";
									}
								}
								break;
							}
							case 92:
							{
								var part = Conversion.ConvertToUShort(IDT.GetVal(xReturn.ID, PartKey.Instance));
								
								if (part.HasValue)
								{
									switch (part.Value)
									{
										case 3:
										{
											xReturn.Page = "G92SHE3";
											break;
										}
										case 7:
										{
											foreach (var xItem in xReturn.Children)
											{
												var type = Conversion.ConvertToInteger(IDT.GetVal(xItem.GetID, PartKey.Key));
												
												if (type.HasValue)
												{
													switch (type.Value)
													{
														case 13202:
														case 13203:
														case 13209:
														{
															var xAmtValue = xItem.Values.FirstOrDefault(x => x.Type == ValType.Decimal);
															var amt = xAmtValue != null ? Conversion.ConvertToDecimal(xAmtValue.Value) : null;

															// A nonzero amount keeps the item. Otherwise it is
															// dropped unless its enum option is set and nonzero.
															if ( amt.HasValue && amt.Value != 0)
																continue;

															var xEnumValue = xItem.Values.FirstOrDefault(x => x.Type == ValType.Enum);
															var option = xEnumValue != null ? Conversion.ConvertToUShort(xEnumValue.Value) : null;

															xItem.IsRemoved = !option.HasValue || option.Value == 0;
															break;
														}
														case 13183:
														case 13204:
														case 15647:
														{
															// Alternate value IDs are skipped when reading the
															// amount, and a missing or zero amount drops the
															// item.
															var dec = Conversion.ConvertToDecimal(xItem.Values.FirstOrDefault(x => x.Type == ValType.Decimal && !DataUtility.IsAltJ(x.ID))?.Value);

															if ( !dec.HasValue || dec.Value == 0 )
															{
																xItem.IsRemoved = true;
															}
															break;
														}
													}
												}
											}

											// Items flagged in the loop above are physically
											// removed only after it ends, since removing inside
											// the foreach would break the enumeration.
											xReturn.Children.RemoveAll(x => x.IsRemoved);
											break;
										}
										case 8:
										{
											xReturn.Page = isMunicipal ? "G92E8Q" : "G92E8";
											break;
										}
										case 9:
										{
											xReturn.Page = isMunicipal ? "G92E9Q" : "G92E9";
											break;
										}
										case 10:
										{
											xReturn.Page = isMunicipal ? "G92E10Q14" : "G92E1014";
											break;
										}
										case 18:
										{
											xReturn.Page = "G92E18";
											break;
										}
										case 30:
										{
											// From 2017 on, the investment page is always used and
											// the 9925 type is copied into the 14482 enum, with 2
											// as the default. Earlier years choose the page by
											// type and renumber 14482 members to the type's
											// instance.
											if (integrationContext.TaxYear >= 2017)
											{
												xReturn.Page = "G92E30INV";

												var incomeTypeSub = xReturn.GetChildren.OfType<xData>().FirstOrDefault(x => IDT.CompareIdentPart(x.ID, PartKey.T, 171));
												var incomeTypeDef = incomeTypeSub?.Children.FirstOrDefault(x => IDT.CompareOnly(incomeTypeSub?.ID, x.ID));
												if (IDT.CompareIdentPart(incomeTypeDef?.ID, PartKey.Key, 14482))
												{
													(incomeTypeDef.Values.FirstOrDefault(v => ValType.Enum == v.Type)).Value = Conversion.ConvertToString(validationType.GetValueOrDefault(2));
												}
											}
											else
											{
												if (!validationType.HasValue)
													validationType = 2;

												if (validationType == 1)
												{
													xReturn.Page = "G92E30INV";
												}
												else
												{
													xReturn.Page = "G92E30CG";
													foreach (var xMemberItem in xReturn.GetChildren.OfType<xData>())
													{
														if (IDT.CompareIdentPart(xMemberItem.GetID, PartKey.T, 171)
														&&  IDT.CompareIdentPart(xMemberItem.GetID, PartKey.Key, 14482)
														&& !IDT.CompareIdentPart(xMemberItem.GetID, PartKey.Instance, validationType.Value))
														{
															xMemberItem.ID = CommonPort.CopyIdentifier(IDT.FromCombine(IDT.FromSkipEnum(xMemberItem.GetID, xMemberItem.GetID.Instance), PartType.Enum, PartKey.Instance, (Int32)validationType.Value));
														}
													}
												}
											}
											break;
										}
										case 31:
										{
											xReturn.Page = "G92E31";

											if (isMunicipal)
											{
												// A municipal return with no type or type 111 is
												// moved to instance 17 on the Q page, and its 12008
												// plan is rekeyed to 13264.
												if (!validationType.HasValue || validationType.Value == 111)
												{
													xReturn.Page = "G92E31Q";

													// This assumes the identifier has an instance part
													// and throws a null reference if it does not.
													xReturn.ID.Parts.FirstOrDefault(x => x.Key == PartKey.Instance).Val = 17;
													var plan = xReturn.Children.FirstOrDefault(x => IDT.CompareIdentPart(x.ID, PartKey.Key, 12008));
													if (plan != null)
													{
														plan.ID.Parts.FirstOrDefault(x => x.Key == PartKey.Key).Val = 13264;
													}
												}
											}
											break;
										}
									}
								}
								break;
							}
							case 107:
							{
								var part = xReturn.ID.Parts.FirstOrDefault(x => x.Key == PartKey.Instance);

								if (part != null)
								{
									var instance = Conversion.ConvertToUShort(part.Val);

									if (instance == 1)
									{
										var members = xReturn.Children.Where(x => IDT.CompareIdentPart(x.ID, PartKey.T, 54));

										// When any form 54 member has type 1, the return is split.
										// Type-1 members move to a copy with instance 2, and the
										// copy drops everything else. A missing type counts as 2.
										if (members.Any(x => Conversion.ConvertToInteger(FindValue((IEnumerable<IStructureData>)x.Children, y => IDT.CompareIdentPart(y.GetID, PartKey.Key, 9925), y => y.ID == 60)).GetValueOrDefault(2) == 1))
										{
											xExtraBranch = DataPort.CopyData(xReturn);

											xExtraBranch.ID.Parts.First(x => x.Key == PartKey.Instance).Val = 2;

											foreach (var m1 in members)
											{
												var keyVal = Conversion.ConvertToInteger(FindValue((IEnumerable<IStructureData>)m1.Children, x => IDT.CompareIdentPart(x.GetID, PartKey.Key, 9925), x => x.ID == 60)).GetValueOrDefault(2);

												if (keyVal == 1)
												{
													m1.IsRemoved = true;
												}
											}

											foreach (var m2 in xExtraBranch.Children)
											{
												if (IDT.CompareIdentPart(m2.ID, PartKey.T, 54))
												{
													var keyVal = Conversion.ConvertToInteger(FindValue((IEnumerable<IStructureData>)m2.Children, x => IDT.CompareIdentPart(x.GetID, PartKey.Key, 9925), x => x.ID == 60)).GetValueOrDefault(2);

													if (keyVal != 1)
													{
														m2.IsRemoved = true;
													}
												}
												else
												{
													m2.IsRemoved = true;
												}
											}
										}
									}
								}

								break;
							}
						}
					}

					// Every copied node goes through finalization, including nodes flagged
					// removed.
					_FinalizeCopy(GetDescendantsAndSelf(xReturn));
				}

				if (xExtraBranch != null)
				{
					_FinalizeCopy(GetDescendantsAndSelf(xExtraBranch));

					// Only one extra branch is held, so if several returns split, only the last
					// copy is added. It is appended after the loop so xReturns is not changed
					// while it is being enumerated.
					xReturns.Add(xExtraBranch);
				}
			}

			return xReturns;
		}

		private static IEnumerable<IStructureData> _CopyDataForRemoval(IEnumerable<IStructureItem> items)
		{
			if (items == null) throw new ArgumentNullException();

			var ret = new List<IStructureData>();

			foreach (var item in items)
			{
				var itemLive = item as IStructureLive;

				// Live items are marked removed in the session and produce no output. Other items
				// are exported with the removed flag set.
				if (itemLive != null && itemLive.Link != null)
				{
					itemLive.Link.SetProperty(ExpressionProperty.IsRemoved, true, false);
					itemLive.Children.OfType<IStructureLive>().ToList().ForEach(child =>
					{
						child.Link?.SetProperty(ExpressionProperty.IsRemoved, true, false);
					});
				}
				else
				{
					var xReturn = DataPort.ExportStructure(item);
					xReturn.IsRemoved = true;
					ret.Add(xReturn);
				}
			}

			return ret;
		}
		
		/// <summary>
		/// Nodes keyed 9925 are dropped. Nodes keyed 13351 and 13408 with an instance are pinned to
		/// 1. All other positive instances are negated so they are treated as new, unmatched items.
		/// Example: 4 becomes -4.
		/// </summary>
		private static void _FinalizeCopy(IEnumerable<IStructureData> items)
		{
			if (items != null)
			{
				foreach (var xItem in items.OfType<xData>())
				{
					var key = Conversion.ConvertToInteger(IDT.GetVal(xItem.ID, PartKey.Key));

					if (key.HasValue)
					{
						switch (key.Value)
						{
							case 9925:
								xItem.IsRemoved = true;
								continue;
							
							case 13351:
							case 13408:
							{
								if (xItem.ID.Instance.HasValue)
								{
									xItem.ID.Instance = 1;
								}
								continue;
							}
						}
					}

					if (xItem.ID.Instance.HasValue)
					{
						if (xItem.ID.Instance.Value > 0)
						{
							xItem.ID.Instance = (Int16)(-1 * xItem.ID.Instance.Value);
						}
					}
				}
			}
		}
        
		private static IEnumerable<IStructureData> GetDescendantsAndSelf(IStructureData source)
		{
			if (source != null)
			{
				yield return source;

				foreach (var child in source.GetChildren)
					foreach (var child2 in GetDescendantsAndSelf(child))
						yield return child2;
			}
		}

		private static IEnumerable<IStructureData> GetDescendantsAndSelfBreadthFirst(IStructureData source)
		{
			if (source != null)
			{
				var queue = new Queue<IStructureData>();
				queue.Enqueue(source);

				while (queue.Count > 0)
				{
					var current = queue.Dequeue();
					yield return current;

					foreach (var child in current.GetChildren)
						queue.Enqueue(child);
				}
			}
		}

		private static IEnumerable<IStructureItem> GetDescendantsAndSelfBreadthFirst(IStructureItem source)
		{
			if (source != null)
			{
				var queue = new Queue<IStructureItem>();
				queue.Enqueue(source);

				while (queue.Count > 0)
				{
					var current = queue.Dequeue();
					yield return current;

					foreach (var child in current.Children)
						queue.Enqueue(child);
				}
			}
		}
		
		/// <summary>
		/// Returns the first non-null value that matches in the first matching item that has one.
		/// By default it takes value ID 1. Returns null when items is null or nothing matches.
		/// </summary>
		private static Object FindValue(IEnumerable<IStructureData> items, Func<IStructureData, Boolean> itemMatcher = null, Func<IValueData, Boolean> valueMatcher = null)
		{
			Object result = null;

			if (items != null)
			{
				itemMatcher = itemMatcher ?? (x => true);
				valueMatcher = valueMatcher ?? (x => x.ID == (Byte)1);

				foreach (var item in items)
				{
					if (result != null)
					{
						break;
					}
					else if (itemMatcher(item))
					{
						foreach (var value in item.GetValues)
						{
							if (result != null)
							{
								break;
							}
							else if (valueMatcher(value))
							{
								result = value.Value;
							}
						}
					}
				}
			}

			return result;
		}

		private static Object FindValue(IEnumerable<IStructureItem> items, Func<IStructureItem, Boolean> itemMatcher = null, Func<IValueItem, Boolean> valueMatcher = null)
		{
			Object result = null;

			if (items != null)
			{
				itemMatcher = itemMatcher ?? (x => true);
				valueMatcher = valueMatcher ?? (x => x.ID == (Byte)1);

				foreach (var item in items)
				{
					if (result != null)
					{
						break;
					}
					else if (itemMatcher(item))
					{
						foreach (var value in item.Values)
						{
							if (result != null)
							{
								break;
							}
							else if (valueMatcher(value))
							{
								result = value.Object;
							}
						}
					}
				}
			}

			return result;
		}
#endif

        #region Ivs and data
        private static IEnumerable<IValueItem> rawValues = new List<IValueItem>
        {
            new ValueEnum((Byte)1, InputType.Select, true, true, (UInt16?)null, null),
            new ValueString((Byte)2, InputType.Text, true, true, null, null),
        };

        private static readonly IEnumerable<IValueItem> resultValues = new List<IValueItem>
        {
            new ValueBoolean((Byte)1, InputType.Radiobutton, false, true, (Boolean?)null, null),
        };

        private static readonly IEnumerable<IValueItem> stringValues = new List<IValueItem>
        {
            new ValueString((Byte)1, InputType.Text, false, true, null, null),
        };

        private static readonly IEnumerable<IValueItem> stringsValues = new List<IValueItem>
        {
            new ValueString((Byte)1, InputType.Text, false, true, null, null),
            new ValueString((Byte)2, InputType.Text, false, true, null, null),
        };

#if STRUCTURE_INTEGRATION // used by IntegrateData only
        private static readonly StringMatchingOptions _StringMatchingOptions 
        = StringMatchingOptions.IgnoreAccents 
        | StringMatchingOptions.IgnoreCase 
        | StringMatchingOptions.IgnoreWhiteSpace;
#endif
        #endregion Ivs and data

    }
}
