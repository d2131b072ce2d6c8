/*
 * Builds immutable identifiers step by step. IdentBuilder collects keyed parts and an optional
 * instance number for one identifier type. IdentPathBuilder strings finished identifiers into a
 * path with a starting point. Adding a part first removes an earlier part with the same key, so
 * keys stay unique unless a string part is added with append. Complete snapshots the collected
 * data into the internal Ident and IdentPath classes, and Cleanup drops the list so the builder is
 * not used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure
{
    public class IdentBuilder
    {
        IdentifierType type;
        List<IdentifierPart> list = new List<IdentifierPart>();
        short? instance;

        Identifier reference;
        
        public IdentBuilder(IdentifierType type)
        {
            this.type = type;
            this.instance = null;
        }

        /// <summary>
        /// A reference set through Reference takes precedence: its parts are used as they are and
        /// the collected list is ignored, while type and instance still come from this builder.
        /// Without a reference, a builder with no parts and no instance yields null. The list is
        /// copied to an array, so later edits do not change the result.
        /// </summary>
        public Identifier Complete()
        {
            if (reference != null) return new Ident(type, reference.GetParts, instance);

            if (list.Any() || instance != null) return new Ident(type, list.ToArray(), instance);
            else return null;
        }
        
        /// <summary>
        /// A part whose Val is null still clears the existing part with its key, so appending it
        /// just removes that key.
        /// </summary>
        public void Append(IdentifierPart part)
        {
            Clean(part.Key);
            if (part.Val == null) return;
            list.Add(part);
        }

        public void AddPart(PartKey key, string str, bool append = false)
        {
            // With append true, the old part stays and a second part with the same key is added.
            if (!append) Clean(key);
            if (str == null) return;
            list.Add(new StringPart(key, str));
        }

        public void AddPart(PartKey key, int? i)
        {
            // Instance numbers go through AddInstance instead, which stores them apart from the
            // parts.
            if (key == PartKey.Instance) throw new FormatException("AddPart with a key of isntance has been depreciated.");

            Clean(key);
            if (i == null) return;
            list.Add(new IntPart(key, (int)i));
        }

        public void AddInstance(short? i)
        {
            this.instance = i;
        }

        /// <summary>
        /// Marks the identifier as repeatable: instance 0, the first occurrence.
        /// </summary>
        public void AddInstance() => AddInstance(0);

        public void Reference(Identifier source)
        {
            this.reference = source;
        }
        
        /// <summary>
        /// Identifiers of another type are ignored. Matching parts replace same-key parts here, and
        /// the source's instance overwrites this builder's, even when it is null.
        /// </summary>
        public void Combine(Identifier source)
        {
            if (source.Type != type) return;
            foreach (var part in source.GetParts) Append(part);
            this.instance = source.Instance;
        }

        public void Clean(PartKey key)
        {
            // Cleaning the Instance key also resets the instance number.
            if (key == PartKey.Instance) this.instance = null;

            // Only the first part with this key is removed.
            if (list.Any(q => q.Key == key)) list.Remove(list.First(q => q.Key == key));
        }

        public void Cleanup()
        {
            list = null;
        }
    }

    public class IdentPathBuilder
    {        
        ExpressionStart start;
        List<Identifier> list = new List<Identifier>();

        public IdentPathBuilder(ExpressionStart start)
        {
            this.start = start;
        }

        /// <summary>
        /// Returns null for an empty builder; the identifiers are copied into an array at this
        /// point.
        /// </summary>
        public IdentifierPath Complete()
        {
            if (!list.Any()) return null;
            return new IdentPath(start, list.ToArray());
        }

        public void Append(Identifier id)
        {
            if (id == null) return;
            list.Add(id);
        }

        /// <summary>
        /// Only the other path's identifiers are appended; its start point is dropped.
        /// </summary>
        public void Append(IdentifierPath path)
        {
            if (path != null) list.AddRange(path.GetPath);
        }

        public void RemoveLast() { if (list.Count > 0) list.Remove(list.Last()); }

        public void Cleanup()
        {
            list = null;
        }
    }

    class Ident : Identifier
    {
        readonly IdentifierType type;
        readonly IEnumerable<IdentifierPart> parts;
        readonly short? instance;

        internal Ident(IdentifierType type, IEnumerable<Interfaces.IdentifierPart> parts, short? instance)
        {
            this.type = type;
            this.parts = parts;
            this.instance = instance;
        }

        public IdentifierType Type => type;
        public IEnumerable<Interfaces.IdentifierPart> GetParts => parts;
        public short? Instance => instance;
    }

    class IdentPath : IdentifierPath
    {
        readonly ExpressionStart start;
        readonly Identifier[] path;
        
        internal IdentPath(ExpressionStart start, Identifier[] identifiers)
        {
            this.start = start;
            this.path = identifiers;
        }

        public ExpressionStart Start => start;
        public IEnumerable<Identifier> GetPath => path;
    }

    class StringPart : IdentifierPart
    {
        readonly PartKey key;
        readonly string val;

        public PartType Type => PartType.String;

        public StringPart(PartKey t, string v) { key = t; val = v; }

        public PartKey Key => key;
        public object Val => val;
    }

    class IntPart : IdentifierPart
    {
        readonly PartKey key;
        readonly int val;

        public PartType Type => PartType.Integer;

        public IntPart(PartKey t, int v) { key = t; val = v; }
        
        public PartKey Key => key;
        public object Val => val;
    }

    [System.Diagnostics.DebuggerDisplay("{_DebuggerDisplay,nq}")]
    class Location : ILocation
    {
        internal Location(short applicantID, short? planID, IdentifierPath toc, IdentifierPath field)
        {
            this.ApplicantID = applicantID;
            // A missing plan becomes plan 1.
            this.PlanID = planID ?? 1;
            this.GetTocPath = toc;
            this.GetFieldPath = field;
        }

        public short ApplicantID { get; private set; }
        public short PlanID { get; private set; }
        public IdentifierPath GetTocPath { get; private set; }
        public IdentifierPath GetFieldPath { get; private set; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _DebuggerDisplay { get { return IDT.PrintLocation(this); } }
    }
}
