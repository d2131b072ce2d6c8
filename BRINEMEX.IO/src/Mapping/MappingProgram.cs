/*
 * MappingProgram chains compiled mappings into a pipeline of steps that run in the order they were
 * added, each step's output feeding the next. Every Step first checks its input against optional
 * XSD schema sets and an optional XmlSerializer type. It then builds a fresh MappingContext, lets
 * an updater adjust it, runs its interpreter, and checks the output the same way. The program
 * supplies the lookup from mapping names, the context factory and the validation and diagnostic
 * handlers. By default, validation events throw MappingException and diagnostics are written to
 * Trace. StepBuilder gathers a step's schema settings, and EndStep enqueues the step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.IO.Mapping
{
    public class MappingProgram
    {
        /// <summary>
        /// Set only by StartFrom(IMappingCompiler); otherwise CreateContext falls back to a plain
        /// context.
        /// </summary>
        private Func<MappingContext> _CreateContext;

        public static MappingProgram StartFrom(IMappingCompiler compiler)
        {
            var ret = new MappingProgram()
            {
                _GetMapping = (name) => compiler.Collection[name]
            };
            // ret.DiagnosticHandler is read each time the factory runs, so a handler set later
            // through SetDiagnosticHandler still takes effect.
            ret._CreateContext = () => new MappingContext(compiler.Factory.FunctionFactory).SetDiagnosticHandler(ret.DiagnosticHandler);
            return ret;
        }
        public static MappingProgram StartFrom(MappingCollection collection)
        {
            // Contexts made for this program get no function factory.
            return Start((name) => collection[name]);
        }
        public static MappingProgram Start(Func<String, CompiledMapping> getMapping)
        {
            return new MappingProgram()
            {
                _GetMapping = getMapping
            };
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<Object, ValidationEventArgs> _OnValidate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<IDiagnostic> _DiagnosticHandler;

        public MappingProgram SetValidationHandler(Action<Object, ValidationEventArgs> onValidate)
        {
            this.OnValidate = onValidate;
            return this;
        }
        public MappingProgram SetDiagnosticHandler(Action<IDiagnostic> addDiagnostic)
        {
            this.DiagnosticHandler = addDiagnostic;
            return this;
        }

        public MappingProgram AddStep(String mappingName, IMappingInterpreter mapper)
        {
            // mapping is accessed and a kind of interpretation is adopted
            var step = new Step(_GetMapping(mappingName), mapper)
            {
                CreateContext = this.CreateContext
            };
            // Steps added this way have no schemas or type checks; they use this program's context factory.
            return AddStep(step);
        }

        public MappingProgram AddStep(Step step)
        {
            // we basically enqueue as-is prepared steps
            _Steps.Add(step);
            return this;
        }

        private readonly List<Step> _Steps = new List<Step>();

        public MappingProgram AddDownStep(String mappingName)
        {
            // A new mapper per step keeps Include registrations from leaking between steps.
            return AddStep(mappingName, new DownMapper());
        }
        public MappingProgram AddUpStep(String mappingName)
        {
            return AddStep(mappingName, new UpMapper());
        }

        public StepBuilder StartStep(String mappingName, IMappingInterpreter mapper)
        {
            // Nothing is enqueued until EndStep; each EndStep call on the same builder adds the
            // same Step again.
            return new StepBuilder(_GetMapping(mappingName), mapper, this);
        }
        public StepBuilder StartDownStep(String mappingName)
        {
            return StartStep(mappingName, new DownMapper());
        }
        public StepBuilder StartUpStep(String mappingName)
        {
            return StartStep(mappingName, new UpMapper());
        }

        public XElement Transform(XDocument data)
        {
            return this.Transform(data.Root);
        }
        public XElement Transform(XElement data)
        {
            // With no steps the input element is returned unchanged.
            XElement next = data;
            foreach (var step in this._Steps)
            {
                // OnValidate never yields null; without a handler it throws on the first
                // validation event.
                next = step.Transform(next, this.OnValidate);
            }
            return next;
        }

        /// <summary>
        /// The fallback builds a new lambda on each read and creates contexts without a function
        /// factory.
        /// </summary>
        public Func<MappingContext> CreateContext => _CreateContext ?? (() => new MappingContext().SetDiagnosticHandler(this.DiagnosticHandler));

        private Func<String, CompiledMapping> _GetMapping { get; set; }
        private Action<Object, ValidationEventArgs> OnValidate
        {
            get
            {
                return _OnValidate ?? ((s, e) =>
                {
                    // Line info is null when the sender does not implement IXmlLineInfo.
                    throw new MappingException(s as IXmlLineInfo, e.Message);
                });
            }
            set { _OnValidate = value; }
        }
        private Action<IDiagnostic> DiagnosticHandler
        {
            get
            {
                return _DiagnosticHandler ?? ((d) => Trace.WriteLine(d?.ToString()));
            }
            set { _DiagnosticHandler = value; }
        }

        public class StepBuilder
        {
            private readonly Step _built;
            private MappingProgram Program { get; }

            public StepBuilder(CompiledMapping mapping, IMappingInterpreter mapper, MappingProgram program)
            {
                _built = new Step(mapping, mapper)
                {
                    CreateContext = program.CreateContext
                };
                this.Program = program;
            }

            public StepBuilder AddInputSchema(String targetNamespace, XDocument xsd)
            {
                // The XSD is read through a reader over the XDocument and added under the given
                // target namespace.
                _built.InputSchemas.Add(targetNamespace, xsd.CreateReader());
                return this;
            }
            public StepBuilder SetTypeInputSchema<T>()
            {
                return this.SetTypeInputSchema(typeof(T));
            }
            public StepBuilder SetTypeInputSchema(Type type)
            {
                // Checked by deserializing the XML with XmlSerializer; see _ValidateAgainstType.
                _built.TypeInputSchema = type;
                return this;
            }

            public StepBuilder AddOutputSchema(String targetNamespace, XDocument xsd)
            {
                _built.OutputSchemas.Add(targetNamespace, xsd.CreateReader());
                return this;
            }
            public StepBuilder SetTypeOutputSchema<T>()
            {
                return this.SetTypeOutputSchema(typeof(T));
            }
            public StepBuilder SetTypeOutputSchema(Type type)
            {
                _built.TypeOutputSchema = type;
                return this;
            }

            public StepBuilder SetContextUpdater(Action<MappingContext> updater)
            {
                // A later call replaces the earlier updater.
                _built.ContextUpdater = updater;
                return this;
            }

            public MappingProgram EndStep()
            {
                return this.Program.AddStep(_built);
            }
        }
        public class Step
        {
            public Step(CompiledMapping mapping, IMappingInterpreter mapper)
            {
                this.Mapping = mapping;
                this.Mapper = mapper;
            }

            public XmlSchemaSet InputSchemas { get; } = new XmlSchemaSet();

            public XmlSchemaSet OutputSchemas { get; } = new XmlSchemaSet();

            public XElement Transform(XElement data, Action<Object, ValidationEventArgs> onValidate)
            {
                // Order: input schemas, input type, context creation, updater, mapping, then
                // output schemas and output type; any check can throw and stop the pipeline.
                _ValidateAgainstSchemaSet(data, InputSchemas, onValidate);
                _ValidateAgainstType(data, TypeInputSchema);
                MappingContext context = CreateContext();
                // Runs after the factory, so it can override whatever the factory set.
                ContextUpdater?.Invoke(context);
                XElement result = this.Mapper.Transform(data, this.Mapping, context);
                _ValidateAgainstSchemaSet(result, OutputSchemas, onValidate);
                _ValidateAgainstType(result, TypeOutputSchema);
                return result;
            }

            public CompiledMapping Mapping { get; }
            public IMappingInterpreter Mapper { get; }
            public Func<MappingContext> CreateContext
            {
                get { return _CreateContext ?? (() => new MappingContext()); }
                set { _CreateContext = value; }
            }
            private Func<MappingContext> _CreateContext;
            public Action<MappingContext> ContextUpdater { get; set; }

            private void _ValidateAgainstSchemaSet(XElement source, XmlSchemaSet schemaSet, Action<Object, ValidationEventArgs> onValidate)
            {
                // A null set makes the comparison false, so both null and empty sets skip
                // validation.
                if (schemaSet?.Schemas().Count > 0)
                {
                    // Validation needs a document; if source already has a parent, the XDocument
                    // constructor works on a copy.
                    new XDocument(source).Validate(schemaSet, (sender, e) =>
                    {
                        (onValidate ?? DefaultOnValidateHandler).Invoke(sender, e);
                    });
                }
            }

            private void _ValidateAgainstType(XElement source, Type type)
            {
                if (type != null)
                {
                    try
                    {
                        var serializer = new XmlSerializer(type);
                        using (var reader = source.CreateReader())
                        {
                            // XmlSerializer throws InvalidOperationException when the root does
                            // not match the type; the catch below wraps it.
                            var ret = serializer.Deserialize(reader);
                            // Requires the exact type; a derived type fails.
                            if (ret?.GetType() != type) { throw new MappingException(source, $"Expected type '{type.Name}'"); }
                        }
                    }
                    catch (MappingException)
                    {
                        // Rethrown as is so the check above is not wrapped a second time.
                        throw;
                    }
                    catch (Exception e)
                    {
                        throw new MappingException(source, $"Expected type '{type.Name}'", e);
                    }
                }
            }

            private static void DefaultOnValidateHandler(Object sender, ValidationEventArgs e)
            {
                // Throws for warnings as well as errors, keeping the severity on the exception.
                throw new MappingException(sender as IXmlLineInfo, e.Message) { XmlSeverityType = e.Severity };
            }

            public Type TypeInputSchema { get; set; }
            public Type TypeOutputSchema { get; set; }
        }
    }
}
