/*
 * Builds the group entries of a structure from group definitions: a group wraps its definition,
 * turns the header keyword definition into a keyword item and adds the definition's items as
 * children. Create picks VrSubGroup for sub-group definitions and VrGroup otherwise, and the two
 * differ in which keyword supplies MaxOccurs and the identifier. A state object, created closed on
 * first use, decides whether AllStructure exposes the group's children, and ApplyExtensions checks
 * that a Group element in XML matches this group's ID and header.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Factory.Source.Vrgl
{
    [DebuggerDisplay( "{_DebuggerDisplay,nq}" )]
    internal abstract class VrBaseGroup : VrStructureItem, IGroupDefinition
    {
        protected VrGroupState _State;
        private readonly List<VrStructureItem> _Items = new List<VrStructureItem>();

        /// <summary>
        /// A definition without a header throws ArgumentException; GroupHeader is null when the
        /// created keyword does not implement IKeywordDefinition.
        /// </summary>
        internal VrBaseGroup ( ITaxContext taxContext, IGroupDefinition definition ) : base( definition )
        {
            IKeywordDefinition headerDefinition = definition.GroupHeader;
            if ( headerDefinition == null )
            {
                throw new ArgumentException();
            }
            this.GroupHeader = VrKeyword.Create( taxContext, headerDefinition ) as IKeywordDefinition;
            this.AddRange( taxContext, definition.Items );
        }

        protected override Int16? GetMaxOccurs ()
        {
            Int32 maxOccurs = this.MaxOccurs;
            // Only repeatable groups report a count: MaxOccurs 3 gives 3, while 0 or 1 gives null;
            // Convert.ToInt16 throws OverflowException above 32767.
            return maxOccurs > 1 ? new Int16?( Convert.ToInt16( maxOccurs ) ) : null;
        }

        protected VrGroupState State
        {
            get {
                // The first read creates a closed state pointing back at this group, so State is
                // never null.
                if ( this._State == null )
                {
                    this._State = new VrClosedGroupState {
                        Group = this
                    };
                }
                return this._State;
            }
            private set {
                // A null assignment keeps the current state.
                this._State = value ?? this._State;
            }
        }

        /// <summary>
        /// An iterator, so no group is built until the result is enumerated, and each enumeration
        /// builds a new one; it yields exactly one item.
        /// </summary>
        internal static IEnumerable<VrStructureItem> Create ( ITaxContext taxContext, IGroupDefinition definition )
        {
            if ( definition is ISubGroupDefinition groupDefinition )
            {
                yield return new VrSubGroup( taxContext, groupDefinition );
            }
            else
            {
                yield return new VrGroup( taxContext, definition );
            }
        }

        internal override void ApplyExtensions ( XmlReader xmlReader )
        {
            if ( xmlReader != null )
            {
                while ( xmlReader.Read() )
                {
                    if ( xmlReader.NodeType == XmlNodeType.Element && xmlReader.LocalName == "Group" )
                    {
                        // The first character of the ID attribute is dropped before parsing, so
                        // X12 reads as 12; a mismatch with GroupID, or a HeaderID that differs
                        // from the header's KeywordID, throws InvalidOperationException. Elements
                        // other than Group are skipped.
                        if ( !Int32.TryParse( xmlReader.GetAttribute( "ID" ).Substring( 1 ), out Int32 groupID ) ||
                            groupID != this.GroupID )
                        {
                            throw new InvalidOperationException();
                        }

                        if ( !Int32.TryParse( xmlReader.GetAttribute( "HeaderID" ), out Int32 keywordID ) ||
                            keywordID != this.GroupHeader.KeywordID )
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IStructureItem> AllStructure
        {
            get
            {
                // An open group hides its children by returning an empty sequence.
                return this.State is VrOpenGroupState ? Enumerable.Empty<IStructureItem>() : base.AllStructure;
            }
        }

        #region IGroupDefinition Members

        public Int32 GroupID => ( ( IGroupDefinition ) this.UnderlyingItem ).GroupID;
        public Char GroupType => ( ( IGroupDefinition ) this.UnderlyingItem ).GroupType;
        public IKeywordDefinition GroupHeader { get; protected set; }
        public IEnumerable<IKeywordDefinition> Keywords
        {
            get
            {
                return this.Items.OfType<IKeywordDefinition>();
            }
        }
        public IEnumerable<IKeywordDictionaryItem> Items
        {
            get
            {
                // Children that do not implement IKeywordDictionaryItem are left out of Items and
                // therefore of Keywords.
                return this._Items.OfType<IKeywordDictionaryItem>();
            }
        }

        #endregion

        #region Debugger Helper Properties

        protected String _DebuggerDisplay
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                if ( this.ID != null )
                {
                    builder.Append( IDT.Print( ID ) );
                }
                else
                {
                    // Without an ID the display falls back to group type and number, for example
                    // type A with ID 5 shows as A5.
                    builder.AppendFormat( "{0}{1}", this.GroupType, this.GroupID );
                }
                return builder.ToString();
            }
        }

        #endregion
    }

    internal class VrGroup : VrBaseGroup, IGroupDefinition
    {
        internal VrGroup ( ITaxContext taxContext, IGroupDefinition definition ) : base( taxContext, definition )
        {
        }

        #region VrItem Member Overrides

        /// <summary>
        /// The header keyword decides how often a plain group may repeat.
        /// </summary>
        public override Int32 MaxOccurs => this.GroupHeader.MaxOccurs;

        protected override void BuildID ()
        {
            IdentBuilder identBuilder = new IdentBuilder( IdentifierType.KeywordOccurrence );

            identBuilder.AddPart( PartKey.Group, this.GroupID );
            identBuilder.AddPart( PartKey.Keyword, this.GroupHeader.KeywordID );

            // Only repeatable groups get an instance part, numbered from 0 here.
            if ( this.MaxOccurs > 1 )
            {
                identBuilder.AddInstance( 0 );
            }

            this.ID = identBuilder.Complete();
        }
        #endregion
    }

    internal class VrSubGroup : VrBaseGroup, ISubGroupDefinition
    {
        private readonly VrStructureItem _BranchKeyword;

        internal VrSubGroup ( ITaxContext taxContext, ISubGroupDefinition definition ) : base( taxContext, definition )
        {
            this._BranchKeyword = VrKeyword.Create( taxContext, definition.BranchKeyword );
        }

        #region ISubGroupDefinition Members

        public IKeywordDefinition BranchKeyword
        {
            get
            {
                return this._BranchKeyword as IKeywordDefinition;
            }
        }

        #endregion

        #region VrItem Member Overrides

        /// <summary>
        /// A sub-group's repetition and identifier come from its branch keyword rather than its
        /// header.
        /// </summary>
        public override Int32 MaxOccurs => this.BranchKeyword.MaxOccurs;

        protected override void BuildID ()
        {
            IdentBuilder identBuilder = new IdentBuilder( IdentifierType.KeywordOccurrence );

            identBuilder.AddPart( PartKey.Group, this.GroupID );
            identBuilder.AddPart( PartKey.Keyword, this.BranchKeyword.KeywordID );

            if ( this.MaxOccurs > 1 )
            {
                identBuilder.AddInstance( 0 );
            }

            this.ID = identBuilder.Complete();
        }
        #endregion
    }
}
