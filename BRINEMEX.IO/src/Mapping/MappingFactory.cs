/*
 * Builds mapping objects from DSL markup by looking up the name of an XML element or attribute in
 * a table of compile delegates. The constructor fills the table with every built-in DSL name, and
 * further names can be added through three RegisterMethod overloads that all end in the
 * three-argument form. Create reads the name of the given node, calls the matching delegate with
 * the node, compiler and context, and returns its mapping. The factory also holds the function
 * factory handed to compilation and an optional loader that turns a key into an XElement.
 */
using BRINEMEX.IO.Mapping.DSL;
using System.Collections.Generic;
using System.Xml.Linq;
using System;

namespace BRINEMEX.IO.Mapping
{
	public class MappingFactory : IMappingFactory
    {
        public MappingFactory() : this(null)
        {

        }

        /// <summary>
        /// Keyed by fully qualified XName, so the same local name in another namespace is a
        /// separate entry.
        /// </summary>
        private readonly IDictionary<XName, Func<XObject, IMappingCompiler, MappingContext, IMapping>> _RegisteredMethods = new Dictionary<XName, Func<XObject, IMappingCompiler, MappingContext, IMapping>>();

		public MappingFactory( IMappingFunctionFactory functionFactory )
        {
            // A null function factory is replaced by a new default one, so FunctionFactory is
            // never null after construction.
            FunctionFactory = functionFactory ?? MappingCore.NewDefaultMappingFunctionFactory();

            RegisterMethod(MappingName.apply, ApplyElem.Compile);
            RegisterMethod(MappingName.apply_template, ApplyTemplateElem.Compile);
            RegisterMethod(MappingName.attribute, AttributeElem.Compile);
            RegisterMethod(MappingName.auto_instance, AutoInstanceAtt.Compile);
            RegisterMethod(MappingName.boolean_format, BooleanFormatElem.Compile);
            RegisterMethod(MappingName.choose, ChooseElem.Compile);
            RegisterMethod(MappingName.copy, CopyElem.Compile);
            RegisterMethod(MappingName.date_format, DateTimeFormatElem.Compile);
            RegisterMethod(MappingName.decimal_format, DecimalFormatElem.Compile);
            RegisterMethod(MappingName.format, FormatElem.Compile);
            RegisterMethod(MappingName.@if, IfElem.Compile);
            RegisterMethod(MappingName.include, IncludeElem.Compile);
            RegisterMethod(MappingName.index, IndexElem.Compile);
            RegisterMethod(MappingName.join, JoinElem.Compile);
            RegisterMethod(MappingName.message, MessageElem.Compile);
            RegisterMethod(MappingName.otherwise, OtherwiseElem.Compile);
            RegisterMethod(MappingName.output_format, OutputFormatElem.Compile);
            RegisterMethod(MappingName.param, ParamElem.Compile);
            RegisterMethod(MappingName.pick, PickElem.Compile);
            RegisterMethod(MappingName.pre_format, PreFormatElem.Compile);
            RegisterMethod(MappingName.set, SetElem.Compile);
            RegisterMethod(MappingName.sort, SortElem.Compile);
            RegisterMethod(MappingName.string_format, StringFormatElem.Compile);
            RegisterMethod(MappingName.template, TemplateElem.Compile);
            RegisterMethod(MappingName.template_for, TemplateForAtt.Compile);
            RegisterMethod(MappingName.value_for, ValueFor.Compile);
            RegisterMethod(MappingName.value_of, ValueOfElem.Compile);
            RegisterMethod(MappingName.variable, VariableElem.Compile);
            RegisterMethod(MappingName.when, WhenElem.Compile);
            // The diag entry comes from the Diagnostics name set, so it sits under that set's
            // namespace.
            RegisterMethod(MappingName.Diagnostics.diag, DiagElem.Compile);
        }

        public IMappingFactory RegisterMethod(XName name, Func<XObject, IMapping> factoryMethod)
        {
            // Wraps the one-argument delegate in the three-argument form, discarding the compiler
            // and context it is called with.
            return RegisterMethod(name, (x, comp, ctx) => factoryMethod(x));
        }

        public IMappingFactory RegisterMethod(XName name, Func<XObject, IMappingCompiler, IMapping> factoryMethod)
        {
            return RegisterMethod(name, (x, comp, ctx) => factoryMethod(x, comp));
        }

        public IMappingFactory RegisterMethod(XName name, Func<XObject, IMappingCompiler, MappingContext, IMapping> factoryMethod)
        {
            // Dictionary.Add throws on a duplicate key, so a name that is already registered,
            // including any built-in, cannot be registered again.
            _RegisteredMethods.Add(name, factoryMethod);
            return this;
        }

        public IMapping Create(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            IMapping result = null;
            var key = _GetKey(source);
            // Nodes other than elements and attributes have no key and produce null, as do
            // unregistered names.
            if (key != null && _RegisteredMethods.TryGetValue(key, out Func<XObject, IMappingCompiler, MappingContext, IMapping> value))
            {
                result = value?.Invoke(source, compiler, context);
			}
            return result;
        }

        private static XName _GetKey(XObject source)
        {
            switch (source)
            {
                case XElement elem:
                    return elem.Name;
                case XAttribute att:
                    return att.Name;
                default:
                    return null;
            }
        }

        public IMappingFactory RegisterLoader(Func<string, XElement> loader)
        {
            // Replaces any earlier loader; passing null disables loading.
            Loader = loader;
            return this;
        }

        public XElement Load(string key)
        {
            // Returns null when no loader is registered, otherwise whatever the loader returns for
            // the key.
            return Loader?.Invoke( key );
        }

        protected Func<string, XElement> Loader { get; set; }

        public IMappingFunctionFactory FunctionFactory { get; }
    }
}
