/*
 * Turns stored help entries into help objects, picking the title and description for one language.
 * The results are built eagerly into a list in source order.
 */
using System.Collections.Generic;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Helpers {
    public static class HelpFactory {
        public static IEnumerable<IHelpObject> GetHelp(IEnumerable<IHelpStored> source, LanguageEnum language) { 
            var _list = new List<IHelpObject>();
            foreach (var item in source) {
                _list.Add(new HelpObject(item.ID, item.Link, item.Types, item.Title[language], item.Description[language]));
            }

            return _list;
        }
    }
}
