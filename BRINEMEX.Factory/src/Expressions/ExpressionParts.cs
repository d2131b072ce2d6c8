/*
 * Defines the immutable node types of an expression tree and the objects that hold finished trees.
 * Each node keeps the parts handed to its constructor in readonly fields and returns them
 * unchanged through getters. A tree is therefore built bottom-up: first leaves such as values and
 * object references, then the equality, function, method, predicate, container or if-then-else
 * block nodes that wrap them. An ExpressionRoot pairs a top-level part with an ID and a subscribe
 * flag, and a rule set collects roots in the order they are added. Text rendering of any node goes
 * through ExpressionPart.GetString, which passes the node to ExpressionPort.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
namespace BRINEMEX.Factory.Expressions
{
    /// <summary>
    /// Top-level wrapper that names one expression tree. It does not derive from ExpressionPart, so
    /// it has no GetString of its own, and the debugger view renders its part instead.
    /// </summary>
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    class ExpressionRoot : IExpression
    {
        /// <summary>
        /// This constructor is used by the library factory
        /// </summary>
        /// <param name="id">Expression ID</param>
        /// <param name="part">Expression Part</param>
        internal ExpressionRoot(string id, IExpressionPart part, bool subscribe)
        {
            // Arguments are stored as given, without checks. The debugger view below calls
            // part.GetString(), so it needs a non-null part.
            this.id = id;
            this.part = part;
            this.subscribe = subscribe;
        }
        readonly string id;
        public string ID => id;
        readonly IExpressionPart part;
        public IExpressionPart GetPart => part;
        readonly bool subscribe;
        public bool Subscribe => subscribe;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                // The debugger shows the ID, a dash, and then the text that ExpressionPort
                // produces for the part.
                return $"{id} - {part.GetString()}"; 
            }
        }
    }
    /// <summary>
    /// Conditional node that holds a predicate part and the parts for the then and else branches,
    /// each reachable through its own getter.
    /// </summary>
    class ExpressionBlock : ExpressionPart, IExpressionBlock
    {
        internal ExpressionBlock(IExpressionPart pPredicate, IExpressionPart pThen,IExpressionPart pElse)
        {
            this.pPredicate = pPredicate;
            this.pThen = pThen;
            this.pElse = pElse;
        }
        public ExpressionPartType GetType => ExpressionPartType.Block;
        readonly IExpressionPart pPredicate, pThen,pElse;
        public IExpressionPart GetPredicate => pPredicate;
        public IExpressionPart GetThen => pThen;
        public IExpressionPart GetElse => pElse;
    }
    class ExpressionContainer : ExpressionPart, IExpressionContainer
    {
        /// <summary>
        /// The sequence is kept by reference, not copied. Later changes to the backing collection
        /// show through GetParts, and a lazy query would run again on each enumeration.
        /// </summary>
        internal ExpressionContainer(IEnumerable<IExpressionPart> parts) => this.parts = parts;
        public ExpressionPartType GetType => ExpressionPartType.Container;
        readonly IEnumerable<IExpressionPart> parts;
        public IEnumerable<IExpressionPart> GetParts => parts;
    }
    class ExpressionEquality : ExpressionPart,IExpressionEquality
    {
        /// <summary>
        /// Binary comparison node that keeps the two operands on either side of opr in the order
        /// they were given.
        /// </summary>
        internal ExpressionEquality(IExpressionPart p1,ExpressionOperator opr, IExpressionPart p2)
        {
            this.part1 = p1;
            this.opr = opr;
            this.part2 = p2;
        }
        public ExpressionPartType GetType => ExpressionPartType.Equality;
        readonly IExpressionPart part1;
        public IExpressionPart GetPart1 => part1;
        readonly ExpressionOperator opr;
        public ExpressionOperator Operation => opr;
        readonly IExpressionPart part2;
        public IExpressionPart GetPart2 => part2;
    }
    /// <summary>
    /// Function and method nodes have the same shape: an enum selector plus an ordered parameter
    /// sequence. They differ only in which enum picks the operation and which part type they
    /// report.
    /// </summary>
    class ExpressionFunction : ExpressionPart, IExpressionFunction
    {
        internal ExpressionFunction(ExpressionFunctions f, IEnumerable<IExpressionPart> p)
        {
            this.function = f;
            this.parameters = p;
        }
        public ExpressionPartType GetType => ExpressionPartType.Function;
        readonly ExpressionFunctions function;
        public ExpressionFunctions GetFunction => function;
        readonly IEnumerable<IExpressionPart> parameters;
        public IEnumerable<IExpressionPart> GetParameters => parameters;
    }
    class ExpressionMethod : ExpressionPart, IExpressionMethod
    {
        internal ExpressionMethod(ExpressionMethods m, IEnumerable<IExpressionPart> p)
        {
            this.method = m;
            this.parameters = p;
        }
        public ExpressionPartType GetType => ExpressionPartType.Method;
        readonly ExpressionMethods method;
        public ExpressionMethods GetMethod => method;
        readonly IEnumerable<IExpressionPart> parameters;
        public IEnumerable<IExpressionPart> GetParameters => parameters;
    }
    class ExpressionObject : ExpressionPart, IExpressionObject
    {
        /// <summary>
        /// The filter identifier is optional and defaults to null, so a caller that does not filter
        /// passes only the type, path, input and property.
        /// </summary>
        internal ExpressionObject(ExpressionObjectType t, IdentifierPath p, Identifier i, ExpressionProperty prop,Identifier f=null)
        {
            obj = t;
            path = p;
            input = i;
            this.property = prop;
            this.filter = f;
        }
        public ExpressionPartType GetType => ExpressionPartType.Reference;
        readonly ExpressionObjectType obj;
        public ExpressionObjectType GetObjectType => obj;
        readonly IdentifierPath path;
        public IdentifierPath GetPath => path;
        readonly Identifier input;
        public Identifier GetInput => input;
        readonly ExpressionProperty property;
        public ExpressionProperty GetProperty => property;
        readonly Identifier filter;
        public Identifier GetFilter => filter;
    }

    /// <summary>
    /// Common base for tree nodes. It supplies a default GetType of Value and routes GetString to
    /// ExpressionPort.GetString with the node itself.
    /// </summary>
    public abstract class ExpressionPart : IExpressionPart
    {
        public virtual ExpressionPartType GetType => ExpressionPartType.Value;
        public string GetString() => ExpressionPort.GetString(this);
    }
    class ExpressionPredicate : ExpressionPart, IExpressionPredicate
    {
        /// <summary>
        /// Parts and delimiters are held as two separate sequences, and nothing here checks that
        /// their lengths line up.
        /// </summary>
        internal ExpressionPredicate(IEnumerable<IExpressionPart> parts, IEnumerable<ExpressionDelimiter> delimiters)
        {
            this.parts = parts;
            this.delimiters = delimiters;
        }
        public ExpressionPartType GetType => ExpressionPartType.Predicate;
        readonly IEnumerable<IExpressionPart> parts;
        public IEnumerable<IExpressionPart> GetParts => parts;
        readonly IEnumerable<ExpressionDelimiter> delimiters;
        public IEnumerable<ExpressionDelimiter> GetDelimiters => delimiters;
    }
    class ExpressionRuleSet : IExpressionRuleSet
    {
        internal ExpressionRuleSet(string id) => this.id = id;
        readonly string id;
        public string ID => id;
        readonly List<IExpression> expressions = new List<IExpression>();
        /// <summary>
        /// A null expression is dropped without any report instead of being stored, so this method
        /// never adds null to the list. Insertion order is kept.
        /// </summary>
        internal void AddExpression(IExpression exp)
        {
            if (exp == null)
            {
                return;
            }
            expressions.Add(exp);
        }
        /// <summary>
        /// Returns the live list itself, typed as IEnumerable. Later AddExpression calls are
        /// visible to anyone already holding it, and adding while that list is being enumerated
        /// throws an InvalidOperationException.
        /// </summary>
        public IEnumerable<IExpression> Expressions => expressions;
    }
    public class ExpressionValue : ExpressionPart, IExpressionValue
    {
        public ExpressionPartType GetType => ExpressionPartType.Value;
        /// <summary>
        /// Leaf that holds a raw value together with its ValType tag. The object is stored as
        /// given, with no check that it matches the tag.
        /// </summary>
        public ExpressionValue(ValType t, object v)
        {
            this.data = t;
            this.value = v;
        }
        public ValType GetValueType => data;
        readonly ValType data;
        public object GetValue => value;
        readonly object value;
    }
}
