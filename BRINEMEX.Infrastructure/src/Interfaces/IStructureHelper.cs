/*
 * Defines the structure side of the live model. IStructureItem is the read-only tree of values,
 * expressions and rules. IStructureLive extends it with settable dynamic state and with edits to
 * children, toc links and notes. IStructureHelper is the helper linked to each live item: it
 * tracks dirtiness and note changes, counts instances per identifier, and finds, duplicates, binds
 * and adds keywords. IStructureNote holds one note together with its audit fields.
 */
using System;
using System.Collections.Generic;
namespace BRINEMEX.Infrastructure.Interfaces
{
    /// <summary>
    /// These are the methods a structure item needs to expose and maintain that the scripting engine needs to interact with it
    /// </summary>
    public interface IStructureHelper : IBaseHelper
    {
        IStructureLive Link { get; } //to lower visibility in scripts, casting is impossible
        /// <summary>
        /// IsDirty is read-only here; SetDirty and SetClean are this interface's only ways to
        /// change it.
        /// </summary>
        bool IsDirty { get; }
        void SetDirty();
        void SetClean();
        bool HasActualValue();
        void NoteChanged(DateTime created);
        IEnumerable<DateTime> NotesChanged { get; }
        void UpdateCountId(Identifier id);
        /// <summary>
        /// InstancesOf and GetNextInstance both return short?, leaving room for a null answer.
        /// </summary>
        short? InstancesOf(Identifier id);
        short? GetNextInstance(Identifier id);
        IStructureLive DuplicateKeyword(IStructureLive item, Identifier id);
        IStructureItem FindKeyword(Func<IStructureItem, bool> func);
        bool BindKeyword(IStructureLive live);
        bool AddKeyword(IStructureLive live);
        ITocHelper GetTocPage();
        IdentifierPath GetStructurePath();
    }
    public interface IStructureItem
    {
        Identifier ID { get; }
        IEnumerable<IStructureItem> Children { get; }
        IEnumerable<IValueItem> Values { get; }
        IEnumerable<IExpression> Expressions { get; }
        IEnumerable<IValidationProperty> Rules { get; }
        bool Template { get; }
        bool IsRelevant { get; }
        short? MaxOccurs { get; }
        IRelevance Relevance { get; }
        bool Static { get; }
        bool FilterSelf(IRelevanceContext context);
        IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context);
    }
    public interface IStructureLive : IStructureItem
    {
        IEnumerable<ITocHelper> TocLinks { get; }
        IEnumerable<IStructureNote> Notes { get; }
        /// <summary>
        /// Settable link from a live item to its IStructureHelper, whose own Link property points
        /// back to an IStructureLive.
        /// </summary>
        new IStructureHelper Link { get; set; } //helper
        /// <summary>
        /// Template, IsRelevant and MaxOccurs are redeclared with setters, hiding the read-only
        /// IStructureItem members so that live items can change them.
        /// </summary>
        new bool Template { get; set; } //dynamic
        new bool IsRelevant { get; set; }
        new short? MaxOccurs { get; set; } //dynamic
        bool IsVisible { get; set; } //dynamic
        bool IsRemoved { get; set; } //dynamic
        string Page { get; set; } //dynamic
        void AddChild(IStructureItem item);
        void RemoveChild(IStructureItem item);
        bool AddTocLink(ITocHelper tocLink);
        bool RemoveTocLink(ITocHelper tocLink);
        void AddNote(IStructureNote note);
        void RemoveNote(IStructureNote note);
        /// <summary>
        /// GetVal looks a value up by a byte field id, while GetValBy accepts any object as the
        /// key.
        /// </summary>
        IValueLive GetVal(byte field);
        IValueLive GetValBy(object any);
        void CleanUp();
    }
    public interface IStructureNote
    {
        /// <summary>
        /// Every member of a note has a setter, so a note is edited in place.
        /// </summary>
        Enums.NoteFlag? Flag { get; set; }
        string Note { get; set; }
        byte? Priority { get; set; }
        DateTime DateCreated { get; set; }
        DateTime DateModified { get; set; }
        Guid? ModifiedBy { get; set; }
        bool IsRemoved { get; set; }
    }
}
