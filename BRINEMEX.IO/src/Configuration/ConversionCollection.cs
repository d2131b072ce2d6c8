using System;
using System.Collections.Generic;
using System.Configuration;

namespace BRINEMEX.IO.Configuration
{
    /// <summary>
    /// The &lt;add name="" type="" param1="" param2=""/&gt; entries of one list of a
    /// ConversionsSection, keyed by name.
    /// </summary>
    public abstract class ConversionCollection : ConfigurationElementCollection, IEnumerable<ConversionElement>
    {
        protected override ConfigurationElement CreateNewElement() => new ConversionElement();

        protected override object GetElementKey(ConfigurationElement element) => ((ConversionElement)element).Name;

        public void AddElement(string name, Type type, string param1 = null, string param2 = null)
        {
            BaseAdd(new ConversionElement { Name = name, Type = type, Param1 = param1, Param2 = param2 });
        }

        public bool Contains(string name) => BaseGet(name) != null;

        public new IEnumerator<ConversionElement> GetEnumerator()
        {
            var all = base.GetEnumerator();
            while (all.MoveNext())
                yield return (ConversionElement)all.Current;
        }
    }

    /// <summary>
    /// The full importers ("imports").
    /// </summary>
    public class ImportCollection : ConversionCollection
    {
    }

    /// <summary>
    /// The partial importers ("partialImports").
    /// </summary>
    public class PartialImportCollection : ConversionCollection
    {
    }
}
