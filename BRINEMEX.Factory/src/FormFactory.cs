/*
 * Turns a layout tree into structure items and reads values back from filled structure data.
 * IterateSection mirrors each identified section as a node and each fieldset as a node of input
 * values. IterateForm and IteratePage both build under a temporary root and return its children;
 * IterateForm first searches for sections whose key starts with "form". GetFormValue and
 * GetFormValues look up values by the K identifier part.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Utilities;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory
{
    public static class FormFactory
    {
        public const string formID = "form";
        private const string rootID = "root";

        /// <summary>
        /// Only sections whose K part starts with "form" are mirrored. The page must also be an
        /// ILayoutSection, or the as-cast gives null and reading Layouts throws.
        /// </summary>
        public static IEnumerable<IStructureItem> IterateForm(ILayoutArea page, IEnumerable<IGlobalItem> globals = null)
        {
            var root = StructureFactory.CreateRaw(rootID);
            foreach (var section in (page as ILayoutSection).Layouts.Where(q => q.Type == LayoutType.Section))
                LocateForm((ILayoutSection)section, root, globals);
            return root.Children;
        }

        public static IEnumerable<IStructureItem> IteratePage(ILayoutArea page, IEnumerable<IGlobalItem> globals)
        {
            var root = StructureFactory.CreateRaw(rootID);
            foreach (var section in (page as ILayoutSection).Layouts.Where(q => q.Type == LayoutType.Section))
                IterateSection((ILayoutSection)section, root, globals);
            return root.Children;
        }

        /// <summary>
        /// Searches only the top level of form, not children, for the first item whose K part
        /// equals name, then takes the first value of the given type. Returns null when the form,
        /// the item or the value is missing.
        /// </summary>
        public static string GetFormValue(string name, ValType type, IEnumerable<IStructureData> form)
        {
            if (form == null)
                return null;
            var str = form.FirstOrDefault(q => IDT.CompareIdentPart(q.GetID, PartKey.K, name));
            if (str == null)
                return null;
            var val = str.GetValues.FirstOrDefault(q => q.Type == type);
            if (val == null)
                return null;
            return val.Value;
        }

        public static IEnumerable<IGlobalValue> GetFormValues(IEnumerable<IStructureData> form)
        {
            var ret = new List<IGlobalValue>();
            if (form == null)
                return ret;
            // Items without a K part are skipped together with their children. For the rest, each
            // non-null value becomes a global value named by the K part, followed recursively by
            // the values of its children.
            foreach (var item in form.Where(q => IDT.HasPart(q.GetID, PartKey.K)))
            {
                foreach (var value in item.GetValues.Where(p => p.Value != null))
                {
                    ret.Add(GlobalFactory.Value(IDT.PrintVal(item.GetID, PartKey.K), value.Value, value.Type));
                }
                if (item.GetChildren.Any())
                    ret.AddRange(GetFormValues(item.GetChildren));
            }
            return ret;
        }

        /// <summary>
        /// Sections without an ID are searched through. A section with an ID is mirrored when its K
        /// part starts with "form", ignoring case, and otherwise it is skipped with everything
        /// below it.
        /// </summary>
        private static void LocateForm(ILayoutSection section, IStructureLive root, IEnumerable<IGlobalItem> globals)
        {
            if (section.ID != null)
            {
                if (IDT.HasPart(section.ID, PartKey.K) && IDT.PrintVal(section.ID, PartKey.K).StartsWith(formID, StringComparison.OrdinalIgnoreCase))
                {
                    IterateSection(section, root, globals);
                }
            }
            else
            {
                foreach (var sec in section.Layouts.Where(q => q.Type == LayoutType.Section))
                    LocateForm((ILayoutSection)sec, root, globals);
            }
        }

        /// <summary>
        /// A section with an ID adds a node under parent and becomes the parent of its content. A
        /// section without one adds its content straight to parent. Other layout types are ignored.
        /// </summary>
        private static void IterateSection(ILayoutSection section, IStructureLive parent, IEnumerable<IGlobalItem> globals)
        {
            var p = parent;
            if (section.ID != null)
            {
                var frm = StructureFactory.CreateRaw(section.ID, false);
                p.AddChild(frm);
                p = frm;
            }

            foreach (var item in section.Layouts)
            {
                switch (item.Type)
                {
                    case LayoutType.Section:
                        IterateSection(item as ILayoutSection, p, globals);
                        break;

                    case LayoutType.Fieldset:
                        var fieldset = item as ILayoutFieldset;
                        var values = new List<IValueItem>();
                        foreach (ILayoutInput input in fieldset.Inputs.Where(q => q.IsInput))
                        {
                            var d = input.Validation.FirstOrDefault(q => q.Type == ValueValidationType.Default)?.Value;
                            // A string default containing "{$" has global values substituted
                            // before it is stored. Other defaults, including null, are stored
                            // unchanged.
                            if (d != null && d is string && ((string)d).Contains("{$"))
                                d = ContentFormatter.SubstituteGlobalValues((string)d, globals);

                            values.Add(StructureFactory.CreateValue(input.ID.Value, input.Type, d, input.Validation));
                        }
                        p.AddChild(StructureFactory.CreateCustom(fieldset.ID, values));
                        break;
                }
            }
        }
    }
}
