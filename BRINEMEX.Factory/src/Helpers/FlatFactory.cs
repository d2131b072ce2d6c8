/*
 * Renders a tree of structure items as indented text, one line per item, with each item's values
 * listed in brackets after its printed ID. Nested items follow their parent's line directly, one
 * space deeper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Helpers {
    public static class FlatFactory {
        public static string GenerateFlat(IEnumerable<IStructureItem> source) {
            // A null source gives null, while an empty one gives an empty string.
            if (source == null)
                return null;
            
            var _build = new StringBuilder();
            var _level = 0;
            AppendItems(_build, source, ref _level);
            return _build.ToString();
        }

        /// <summary>
        /// level is shared by reference across the recursion: it is raised on entry and lowered on
        /// exit, so top-level items get one space of indent and each nesting adds one more.
        /// </summary>
        public static void AppendItems(StringBuilder build, IEnumerable<IStructureItem> items, ref int level) {
            level++;
            int _occ;
            foreach (var item in items) {
                // A line starts with a space for relevant items or "/" otherwise; for example, an
                // irrelevant second-level item begins with "/" followed by two spaces.
                build.Append(item.IsRelevant ? " " : "/");
                build.Append(new string(' ', level));
                build.Append(IDT.Print(item.ID));
                if (item.MaxOccurs != null) {
                    // Items with MaxOccurs above 1 are marked "*", those with MaxOccurs of 1 or
                    // less get "^", and items without MaxOccurs get no mark.
                    build.Append(item.MaxOccurs > 1  ? "*" : "^");
                }

                _occ = 0;
                build.Append(" [");
                foreach(var val in item.Values) {
                    if (++_occ > 1) {
                        build.Append(", ");
                    }

                    build.Append(val.ID);
                    build.Append("-");
                    // Only the first character of the value type's name is written, followed by
                    // "*" for required values.
                    build.Append(val.Type.ToString()[0]);
                    if (val.Required)
                        build.Append("*");
                    build.Append(" : ");
                    build.Append(val.ObjectString);
                }
                build.Append("]");
                build.Append(System.Environment.NewLine);
                if (item.Children.Any()) {
                    AppendItems(build, item.Children, ref level);
                }
            }

            level--;
        }
    }
}
