/*
 * Copies interface-typed model objects (global values, identifiers with their paths and node
 * trees, relevance rules, expression trees, validation properties and locations) into the concrete
 * x-prefixed classes. Each single-item Copy method builds one new object and hands every nested
 * member to the matching Copy method, so one call at the root copies a whole tree. The list
 * methods call the single-item method for each element in source order. Most of them treat a null
 * source as empty, while CopyGlobalValues and CopyIdentifierPaths iterate it directly. The class
 * keeps no state, so calls may come in any order.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Portable.Common;
using BRINEMEX.Infrastructure.Interfaces;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Portable
{
    public static class CommonPort
    {
        /// <summary>
        /// Elements that already are xGlobalValue instances are added as they are, not copied, so
        /// the result can share objects with source. Other elements go through CopyGlobalValue, and
        /// a null element becomes a null entry. source itself must not be null.
        /// </summary>
        public static List<xGlobalValue> CopyGlobalValues(this IEnumerable<IGlobalValue> source)
        {
            List<xGlobalValue> list = new List<xGlobalValue>();
            foreach (var item in source)
                list.Add(item as xGlobalValue ?? CopyGlobalValue(item));
            return list;
        }

        /// <summary>
        /// Returns null for null input; otherwise a new xGlobalValue takes over Key, Type and
        /// Value.
        /// </summary>
        public static xGlobalValue CopyGlobalValue(IGlobalValue s)
        {
            if (s == null) return null;

            return new xGlobalValue
            {
                Key = s.Key,
                Type = s.Type,
                Value = s.Value
            };
        }

        /// <summary>
        /// Unlike most list copiers here, a null source is not turned into an empty list, so
        /// callers must pass a sequence. Each element, including a null one, maps through
        /// CopyIdentifierPath.
        /// </summary>
        public static List<xIdentifierPath> CopyIdentifierPaths(IEnumerable<IdentifierPath> source)
        {
            List<xIdentifierPath> list = new List<xIdentifierPath>();
            foreach (var item in source)
                list.Add(CopyIdentifierPath(item));
            return list;
        }

        /// <summary>
        /// Start is taken over as is, and the path is copied element by element. A null GetPath
        /// gives an empty Path list, because CopyIdentifiers treats null as empty.
        /// </summary>
        public static xIdentifierPath CopyIdentifierPath(IdentifierPath s)
        {
            if (s == null) return null;

            return new xIdentifierPath
            {
                Start = s.Start,
                Path = CopyIdentifiers(s.GetPath)
            };
        }

        /// <summary>
        /// Recurses with CopyIdentifierNode over a node tree. A null source gives an empty list,
        /// which also ends the recursion at leaf nodes whose GetItems is null.
        /// </summary>
        public static List<xIdentifierNode> CopyIdentifierNodes(IEnumerable<IdentifierNode> source)
        {
            List<xIdentifierNode> list = new List<xIdentifierNode>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyIdentifierNode(item));
            }
            return list;
        }

        /// <summary>
        /// s must not be null. Items go through CopyIdentifierNodes, so the whole subtree is
        /// copied, and a null GetTargets becomes an empty list rather than null. Relevance is
        /// always set to null here, so no relevance data crosses over from s.
        /// </summary>
        public static xIdentifierNode CopyIdentifierNode(IdentifierNode s)
        {
            return new xIdentifierNode
            {
                ID = CopyIdentifier(s.GetID),
                Items = CopyIdentifierNodes(s.GetItems),
                Targets = s.GetTargets == null ? new List<xIdentifierPath>() : CopyIdentifierPaths(s.GetTargets),
                Relevance = null
            };
        }

        public static List<xIdentifier> CopyIdentifiers(IEnumerable<Identifier> source)
        {
            List<xIdentifier> list = new List<xIdentifier>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyIdentifier(item));
            }
            return list;
        }

        /// <summary>
        /// Extension form, so it can also be called as identifier.CopyIdentifier(). Parts go
        /// through CopyIdentifierParts, which gives an empty list when s has none.
        /// </summary>
        public static xIdentifier CopyIdentifier(this Identifier s)
        {
            if (s == null) return null;

            return new xIdentifier
            {
                Type = s.Type,
                Parts = CopyIdentifierParts(s.GetParts),
                Instance = s.Instance
            };
        }

        public static List<xIdentifierPart> CopyIdentifierParts(IEnumerable<IdentifierPart> source)
        {
            List<xIdentifierPart> list = new List<xIdentifierPart>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyIdentifierPart(item));
            }
            return list;
        }

        public static xIdentifierPart CopyIdentifierPart(IdentifierPart s)
        {
            if (s == null) return null;

            return new xIdentifierPart
            {
                Key = s.Key,
                Type = s.Type,
                Val = s.Val
            };
        }

        /// <summary>
        /// Includes on the source becomes Keys on the copy, and a null Includes gives an empty Keys
        /// list.
        /// </summary>
        public static xRelevance CopyRelevance(IRelevance s)
        {
            if (s == null) return null;

            return new xRelevance
            {
                Keys = CopyRelevanceParts(s.Includes)
            };
        }

        public static List<xRelevancePart> CopyRelevanceParts(IEnumerable<IRelevancePart> source)
        {
            List<xRelevancePart> list = new List<xRelevancePart>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyRelevancePart(item));
            }
            return list;
        }

        public static xRelevancePart CopyRelevancePart(IRelevancePart s)
        {
            if (s == null) return null;

            return new xRelevancePart
            {
                Type = s.Type,
                Value = s.Value
            };
        }

        public static List<xExpression> CopyExpressions(IEnumerable<IExpression> source)
        {
            List<xExpression> list = new List<xExpression>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyExpression(item));
            }
            return list;
        }

        /// <summary>
        /// The root part is copied with CopyExpressionPart, which recurses through the whole
        /// expression tree. ID and Subscribe are taken over unchanged.
        /// </summary>
        public static xExpression CopyExpression(IExpression s)
        {
            if (s == null) return null;

            return new xExpression
            {
                ID = s.ID,
                Part = CopyExpressionPart(s.GetPart),
                Subscribe = s.Subscribe
            };
        }

        public static List<xExpressionPart> CopyExpressionParts(IEnumerable<IExpressionPart> source)
        {
            List<xExpressionPart> list = new List<xExpressionPart>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyExpressionPart(item));
            }
            return list;
        }

        /// <summary>
        /// Picks the concrete x class from s.GetType and casts s to the matching interface to read
        /// its members. Nested parts recurse: a Block copies its Predicate, Then and Else, and an
        /// Equality copies Part1 and Part2, while Container, Function, Method and Predicate copy
        /// their part lists. For example, an Equality whose two sides are Value parts becomes an
        /// xExpressionEquality holding two xExpressionValue objects.
        /// </summary>
        public static xExpressionPart CopyExpressionPart(IExpressionPart s)
        {
            if (s == null) return null;

            xExpressionPart r = null;

            switch (s.GetType)
            {
                case ExpressionPartType.Block:
                    r = new xExpressionBlock
                    {
                        Else = CopyExpressionPart((s as IExpressionBlock).GetElse),
                        Predicate = CopyExpressionPart((s as IExpressionBlock).GetPredicate),
                        Then = CopyExpressionPart((s as IExpressionBlock).GetThen)
                    };
                    break;

                case ExpressionPartType.Container:
                    r = new xExpressionContainer
                    {
                        Parts = CopyExpressionParts((s as IExpressionContainer).GetParts)
                    };
                    break;

                case ExpressionPartType.Equality:
                    r = new xExpressionEquality
                    {
                        Operation = (s as IExpressionEquality).Operation,
                        Part1 = CopyExpressionPart((s as IExpressionEquality).GetPart1),
                        Part2 = CopyExpressionPart((s as IExpressionEquality).GetPart2)
                    };
                    break;

                case ExpressionPartType.Function:
                    r = new xExpressionFunction
                    {
                        Function = (s as IExpressionFunction).GetFunction,
                        Parameters = CopyExpressionParts((s as IExpressionFunction).GetParameters)
                    };
                    break;

                case ExpressionPartType.Method:
                    r = new xExpressionMethod
                    {
                        Method = (s as IExpressionMethod).GetMethod,
                        Parameters = CopyExpressionParts((s as IExpressionMethod).GetParameters)
                    };
                    break;

                case ExpressionPartType.Object:
                    r = new xExpressionObject
                    {
                        Input = CopyIdentifier((s as IExpressionObject).GetInput),
                        ObjectType = (s as IExpressionObject).GetObjectType,
                        Path = CopyIdentifierPath((s as IExpressionObject).GetPath),
                        Property = (s as IExpressionObject).GetProperty,
                        Filter = CopyIdentifier((s as IExpressionObject).GetFilter)
                    };
                    break;

                case ExpressionPartType.Predicate:
                    // Delimiters are read into a new list with ToList, so the copy's list is a
                    // separate object from the source sequence.
                    r = new xExpressionPredicate
                    {
                        Delimiters = (s as IExpressionPredicate).GetDelimiters.ToList(),
                        Parts = CopyExpressionParts((s as IExpressionPredicate).GetParts)
                    };
                    break;

                case ExpressionPartType.Value:
                    r = new xExpressionValue
                    {
                        ValueType = (s as IExpressionValue).GetValueType,
                        Value = (s as IExpressionValue).GetValue
                    };
                    break;
            }

            // Type is set once here on the shared base class instead of inside each case, so each
            // copy carries the same enum value as its source.
            r.Type = s.GetType;

            return r;
        }

        /// <summary>
        /// A null source gives an empty list. Each element goes through CopyIValidationProperty, so
        /// null elements stay null.
        /// </summary>
        public static List<xValidationProperty> CopyValidationPropertys(IEnumerable<IValidationProperty> source)
        {
            List<xValidationProperty> list = new List<xValidationProperty>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add( CopyIValidationProperty(item));
            }
            return list;
        }

        public static xValidationProperty CopyIValidationProperty(IValidationProperty s)
        {
            if (s == null) return null;

            return new xValidationProperty
            {
                Type = s.Type,
                Value = s.Value,
                Param = s.Param,
                DescriptorID = s.DescriptorID
            };
        }

        /// <summary>
        /// ApplicantID and PlanID are taken over. Both paths are copied with CopyIdentifierPath, so
        /// a null path stays null on the copy.
        /// </summary>
        public static xLocation CopyLocation(ILocation s)
        {
            if (s == null) return null;

            return new xLocation
            {
                ApplicantID = s.ApplicantID,
                PlanID = s.PlanID,
                TocPath = CopyIdentifierPath(s.GetTocPath),
                FieldPath = CopyIdentifierPath(s.GetFieldPath)
            };
        }
    }
}
