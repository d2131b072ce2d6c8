/*
 * Holds two configuration collections of conversion registrations, imports and partial imports,
 * and lets code add entries to either through fluent methods that return the same section so calls
 * can be chained. The IfMissing variants first check the collection for the name, so repeated
 * calls with one name through them keep the first registration and skip the rest.
 */
using System;
using System.Configuration;

namespace BRINEMEX.IO.Configuration
{
    public class ConversionsSection : ConfigurationSection
    {
        [ConfigurationProperty("imports")]
        public ImportCollection Imports => (ImportCollection)base["imports"];

        [ConfigurationProperty("partialImports")]
        public PartialImportCollection PartialImports => (PartialImportCollection)base["partialImports"];

        public ConversionsSection AddImport (string name, Type type, string param1 = null, string param2 = null)
        {
            Imports.AddElement(name, type, param1, param2);
            return this;
        }

        public ConversionsSection AddImportIfMissing (string name, Type type, string param1 = null, string param2 = null)
        {
            // A name already present leaves the collection unchanged, and the section is still
            // returned so a chain can continue.
            if (!Imports.Contains(name))
                AddImport(name, type, param1, param2);
            return this;
        }

        public ConversionsSection AddPartialImport(string name, Type type, string param1 = null, string param2 = null)
        {
            PartialImports.AddElement(name, type, param1, param2);
            return this;
        }

        public ConversionsSection AddPartialImportIfMissing(string name, Type type, string param1 = null, string param2 = null)
        {
            if (!PartialImports.Contains(name))
                AddPartialImport(name, type, param1, param2);
            return this;
        }
    }
}
