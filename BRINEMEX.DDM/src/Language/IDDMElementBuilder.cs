/*
 * Collects properties and child elements for a T, while itself acting as an element, until Build
 * produces the finished T.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Language
{
    internal interface IDDMElementBuilder<T> : IDDMElement where T : IDDMElement
    {
        IDDMElementBuilder<T> SetProperties(IEnumerable<KeyValuePair<string, string>> properties);
        /// <summary>
        /// Returns void, so unlike AddRange it cannot be chained.
        /// </summary>
        void Add(IDDMElement item);
        IDDMElementBuilder<T> AddRange(IEnumerable<IDDMElement> collection);
        T Build();
    }
}
