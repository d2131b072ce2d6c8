/*
 * Interprets a compiled mapping tree against XML data to build mapped XML. Transform picks the
 * first data element named like the mapping root and works on a clone of the mapping.
 * _ApplyTransformation and _ApplyProjections then recurse through it. Each mapping node is handled
 * by an attached action (which produces no output), its first transformation, or its first scoped
 * transformation. Its child mapping elements then act as projections, matched against same-named
 * data children. One MappingContext is threaded through the whole walk. Actions registered with
 * Include sit in a dictionary that mapping code reads back through ResolveAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Mapping
{
    public class DownMapper : IMappingInterpreter
    {
        /// <summary>
        /// Include overwrites an existing key. An unknown or null key makes the indexer throw, and
        /// ResolveAction wraps that in MappingNotFoundException.
        /// </summary>
        readonly IDictionary<string, IMappingAction> _InContext = new Dictionary<string, IMappingAction>();

        InstanceGenerator InstanceGenerator { get; } = new InstanceGenerator();
        public int NextAvailableInstance => (int)InstanceGenerator;

        public XElement Transform(XElement data, CompiledMapping mapping)
        {
            return Transform(data, mapping, new MappingContext());
        }
        public XElement Transform(XElement data, CompiledMapping mapping, MappingContext context)
        {
            XElement result = null;
            // Both the data and the mapping must be non-null and non-empty. Otherwise result stays
            // null, which throws below when data is non-null. With null data the throw is skipped
            // and null goes on to OutputFormatElem.Apply.
            if (data?.IsEmpty == false &&
                mapping?.Mapping?.IsEmpty == false)
            {
                var applyTo = mapping.Mapping?.Name;
                // The mapping root's name selects the starting element: data itself if it has that
                // name, else its first such descendant in document order. For data
                // <batch><order/><order/></batch> and a root <order>, only the first order is
                // mapped.
                var firstMatch = data.DescendantsAndSelf(applyTo).FirstOrDefault();
                if (firstMatch != null)
                {
                    var localMapping = mapping.Clone().Mapping;
                    context.AddNamespaceDeclarations(firstMatch)
                           .AddNamespaceDeclarations(localMapping);
                    // The result is null when the root carries an action or when the
                    // transformation yields a non-element. Both cases end in the exception below.
                    result = _ApplyTransformation(firstMatch, localMapping, context) as XElement;
                }
            }
            if (result == null && data != null)
            {
                throw new MappingException(data, "Failed to produce mapped data");
            }
            // Runs only after the null check, so it gets an element unless data itself was null.
            OutputFormatElem.Apply(result, context.GlobalFormatter);
            return result;
        }

        public void Include(string key, IMappingAction action)
        {
            _InContext[key] = action;
        }

        public IMappingAction ResolveAction(string key)
        {
            try { return _InContext[key]; }
            catch (Exception ex) { throw new MappingNotFoundException(key, ex); }
        }
        public TMappingAction ResolveAction<TMappingAction>(string key)
            where TMappingAction : class, IMappingAction
        {
            // The as-cast yields null, rather than throwing, when the registered action is of
            // another type.
            return ResolveAction(key) as TMappingAction;
        }

        /// <summary>
        /// Entry point for recursive use. It skips the root-name search, the failure exception and
        /// output formatting, and it may return null or a non-element.
        /// </summary>
        public XObject TransformInternal(XElement data, CompiledMapping mapping, MappingContext context)
        {
            return _ApplyTransformation(data, mapping.Clone().Mapping, context);
        }

        XObject _ApplyTransformation(XElement scope, XElement mapping, MappingContext context)
        {
            // The saved scope is disposed on every one of the three return paths below.
            using (MapHelper.SaveScope(context))
            {
                // An action on the node wins and yields null. The caller in _ApplyProjections then
                // still projects this node's children against the same data element.
                var action = mapping.Annotation<IMappingAction>();
                if (action != null)
                {
                    action.Apply(scope, this, context);
                    return null;
                }

                // Only the first transformation counts. When it returns an element, the node's
                // child projections are appended inside it.
                var transform = mapping.EnumerateMappings<IMappingTransformation>().FirstOrDefault();
                var result = transform?.Apply(scope, this, context) as XElement;
                if (result != null)
                {
                    result.Add(_ApplyProjections(scope, mapping, context));
                }
                else
                {
                    // Fallback to the first scoped transformation. A null or non-element result,
                    // such as text or an attribute, is returned as it is and the children are not
                    // projected.
                    var transformed = mapping.EnumerateMappings<IMappingScopedTransformation>().FirstOrDefault()?.Apply(scope, this, context);
                    result = transformed as XElement;
                    if (result == null) { return transformed; }

                    result.Add(_ApplyProjections(scope, mapping, context));
                }
                return result;
            }
        }

        IEnumerable<XObject> _ApplyProjections(XElement scope, XElement mapping, MappingContext context)
        {
            var fragments = new List<XObject>();

            // Each child mapping element is tried first as an action, then a transformation, then
            // a projection. Only when none applies does it act as a name to match data children.
            foreach (var projection in mapping.Elements())
            {
                #region Structural actions and mappings
                var action = projection.GetMapping<IMappingAction>();
                if (action != null)
                {
                    action.Apply(scope, this, context);
                    continue;
                }

                var transformation = projection.GetMapping<IMappingTransformation>();
                if (transformation != null)
                {
                    // This may add null, and the nulls are removed before returning.
                    fragments.Add(transformation.Apply(scope, this, context));
                    continue;
                }

                var structural = projection.GetMapping<IMappingProjection>();
                if (structural != null)
                {
                    fragments.AddRange(structural.Apply(scope, this, context));
                    continue;
                }
                #endregion

                // Only direct children of scope with the same element name are candidates, and
                // IsMatchInternal filters them further.
                foreach (var child in scope.Elements(projection.Name))
                {
                    using (MapHelper.SaveScope(context))
                    {
                        if (child.IsMatchInternal(projection))
                        {
                            // A child that yields a fragment adds it whole. One that yields null
                            // has its own projections applied to the same child, and their output
                            // is flattened into this level.
                            var subResult = _ApplyTransformation(child, projection, context);
                            if (subResult != null)
                            {
                                fragments.Add(subResult);
                                continue;
                            }
                            fragments.AddRange(_ApplyProjections(child, projection, context));
                        }
                    }
                }
            }
            fragments.RemoveAll(x => x == null);
            return fragments;
        }
    }
}
