/*
 * Mapper builds output XML by walking a compiled mapping template against input data. Transform
 * registers namespace declarations from both the data and the template in the context, then
 * recursively applies the template inside a saved scope. Annotations on each template node pick
 * the route: an action runs for its side effects and yields nothing, and a transformation returns
 * its own result. Any other element is rebuilt, with its attributes and child nodes mapped in
 * turn. The result then goes through the context's global formatter. Named actions registered with
 * Include can be fetched by annotations, since the Mapper passes itself to every Apply call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Mapping
{
    public class Mapper : IMappingInterpreter
    {
        /// <summary>
        /// Registry of named actions; Include overwrites an existing key, and ResolveAction turns
        /// any lookup failure into MappingNotFoundException.
        /// </summary>
        private readonly IDictionary<String, IMappingAction> _InContext = new Dictionary<String, IMappingAction>();

        private InstanceGenerator InstanceGenerator { get; } = new InstanceGenerator();

        /// <summary>
        /// Uses InstanceGenerator's explicit int conversion; each Mapper instance owns its own
        /// generator.
        /// </summary>
        public int NextAvailableInstance => (int)this.InstanceGenerator;

        public XElement Transform(XElement data, CompiledMapping mapping)
        {
            // A fresh MappingContext per call, so no state carries over between calls that use
            // this overload.
            return this.Transform(data, mapping, new MappingContext());
        }
        public XElement Transform(XElement data, CompiledMapping mapping, MappingContext context)
        {
            XElement ret = null;
            // Null or empty data, a null mapping, or an empty template all leave ret null and lead
            // to the throw below.
            if (data?.IsEmpty == false && mapping != null)
            {
                if (mapping.Mapping?.IsEmpty == false)
                {
                    XElement template = mapping.Clone().Mapping;
                    context.AddNamespaceDeclarations(data);
                    context.AddNamespaceDeclarations(template);
                    // The using block disposes whatever SaveScope returns, even when the
                    // transformation throws.
                    using (MapHelper.SaveScope(context))
                    {
                        // If the root template node is an action (returns null) or a
                        // transformation producing a non-element, the cast gives null.
                        ret = _ApplyTransformation(data, template, context) as XElement;
                    }
                }
            }
            // Throws only when data was supplied; null data passes through with ret still null.
            if (ret == null && data != null) { throw new MappingException(data, "Failed to produce mapped data"); }

            DSL.OutputFormatElem.Apply(ret, context.GlobalFormatter);

            return ret;
        }
        public void Include(String key, IMappingAction action)
        {
            _InContext[key] = action;
        }

        public IMappingAction ResolveAction(String key)
        {
            try
            {
                // The Dictionary indexer throws KeyNotFoundException for an unknown key and
                // ArgumentNullException for a null key; both are wrapped.
                return _InContext[key];
            }
            catch (Exception e)
            {
                throw new MappingNotFoundException(key, e);
            }
        }
        public TMappingAction ResolveAction<TMappingAction>(String key) where TMappingAction : class, IMappingAction
        {
            var ret = this.ResolveAction(key);
            // A registered action of another type yields null here rather than an exception.
            return ret as TMappingAction;
        }

        public XObject TransformInternal(XElement data, CompiledMapping mapping, MappingContext context)
        {
            // Unlike Transform, this overload registers no namespaces, saves no scope and applies
            // no output formatting, so it suits nested calls from actions.
            return _ApplyTransformation(data, mapping.Clone().Mapping, context);
        }

        /// <summary>
        /// Order matters: action first, then transformation, then literal rebuild, and last the
        /// scoped wrapper around the rebuilt element.
        /// </summary>
        private XObject _ApplyTransformation(XElement scope, XElement mapping, MappingContext context)
        {
            // 1. check mapping type
            //  a. action / transformation (mapping container)
            var action = mapping.Annotation<IMappingAction>();
            if (action != null)
            {
                action.Apply(scope, this, context);
                // Returning null contributes nothing, because XContainer.Add and the XElement
                // constructor ignore null content.
                return null;
            }
            var transformation = mapping.Annotation<IMappingTransformation>();
            if (transformation != null)
            {
                return transformation.Apply(scope, this, context);
            }

            //  b. tree root mapping token (stantalone)
            var ret = new XElement(mapping.Name, mapping.Attributes().Select((a) => _ApplyTransformation(scope, a, context)));
            foreach (var child in mapping.Nodes())
            {
                var projection = child.Annotation<IMappingProjection>();
                if (projection != null)
                {
                    // ToArray runs the projection fully before anything is added to ret.
                    var transformed = projection.Apply(scope, this, context).ToArray();
                    ret.Add(transformed);
                }
                else
                {
                    ret.Add(_ApplyTransformationOrNot(scope, child, context));
                }
            }

            //  c. tree scope token (root layer within another action)
            var scoped = mapping.Annotation<IMappingScopedTransformation>();
            if (scoped != null)
            {
                return scoped.Apply(ret, this, context);
            }

            return ret;
        }

        private XObject _ApplyTransformation(XElement scope, XAttribute mapping, MappingContext context)
        {
            // The first IMappingTransformation annotation wins; other IMapping annotations are
            // ignored.
            foreach (var map in mapping.Annotations<IMapping>())
            {
                //  attribute scope token (mapping transformation on element)
                if (map is IMappingTransformation transformation)
                {
                    return transformation.Apply(scope, this, context);
                }
            }
            // Drops attributes in the mapping or temp namespaces, and namespace declarations whose
            // value is either namespace, so the mapping vocabulary never reaches the output.
            if ((mapping.Name.Namespace != MappingName.nsmap)
                && (mapping.Value != MappingName.nsmap.NamespaceName)
                && (mapping.Name.Namespace != MappingName.nstemp)
                && (mapping.Value != MappingName.nstemp.NamespaceName))
            {
                return new XAttribute(mapping);
            }
            return null;
        }
        private Object _ApplyTransformationOrNot(XElement scope, XNode mapping, MappingContext context)
        {
            // Text, comments and other non-element nodes are returned as they are; LINQ to XML
            // clones them on Add because they already have a parent.
            if (!(mapping is XElement element)) { return mapping; }
            return _ApplyTransformation(scope, element, context);
        }
    }
}
