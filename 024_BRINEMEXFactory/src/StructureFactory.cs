using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using BRINEMEX.Utilities.Tools.StringMatching;

using DateTime = System.DateTime;
using Decimal = System.Decimal;
using ValidationType = BRINEMEX.Infrastructure.Enums.ValueValidationType;

namespace BRINEMEX.Factory
{
    /// <summary>
    /// Static class of factory methods for use in client logic code.
    /// </summary>
    public static partial class StructureFactory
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

        public static IEnumerable<IValidationProperty> PropertyCollection(params ValidationType[] types)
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
                    RecurseUpdate(dataHelper, item, IDT.CompareIdentPart(item.GetID, PartKey.Key, 9905));
        }

        /// <summary>
        /// Items with instance 0 are templates and are skipped unless raw. Items without a key part
        /// are always ignored.
        /// </summary>
        private static void RecurseUpdate(IStructureHelper parentContainer, IStructureData update, Boolean raw = false)
        {
            // The instance is compared as a nullable integer, so a missing instance is not treated
            // as 0.
            if (!raw && 0 == (Int32?)update.GetID.Instance)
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

                var keyword = CreateRaw(update.GetID, update.GetValues.Any());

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
            if (0 == (Int32?)update.GetID.Instance)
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
        #endregion Ivs and data

    }
}
