/*
 * Defines typed field descriptions whose constraints are kept as validation rules, at most one per
 * rule kind, in a dictionary shared by the base class and its subclasses. The typed setters such
 * as MinValue, Mask, Regex or Default store the value and pass it to AddValidation, which adds,
 * updates or removes the rule of that kind. Constraints reach a field in three ways: the Input
 * setter through OnSetInputType, ApplyKeywordRule through ApplyKeywordRuleImpl, and XML through
 * ApplyExtension and ReadValidation. Consumers read the result through Validation, which lists the
 * rules with a non-null value ordered by kind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using BRINEMEX.DDM;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Source.Vrgl
{
    internal abstract class VrField : IValueItem
    {
        /// <summary>
        /// New fields start enabled and visible, and the index becomes the ID, which nothing else
        /// in this class changes.
        /// </summary>
        protected VrField ( Byte index )
        {
            this.IsEnabled = true;
            this.IsVisible = true;
            this.ID = index;
        }

        /// <summary>
        /// A null rule is ignored; a value goes to ApplyKeywordRuleImpl, which VrDateField and
        /// VrStringField override to map rule numbers to constraints.
        /// </summary>
        public void ApplyKeywordRule ( ITaxContext taxContext, Int32? kwRule )
        {
            if ( kwRule.HasValue )
            {
                this.ApplyKeywordRuleImpl( taxContext, kwRule.Value );
            }
        }
        /// <summary>
        /// The base version does nothing, so fields without an override, and rule numbers an
        /// override has no case for, leave the field unchanged.
        /// </summary>
        protected virtual void ApplyKeywordRuleImpl ( ITaxContext taxContext, Int32 kwRule )
        {
        }

        /// <summary>
        /// Reads to the end of the reader: the attributes of each Field element set the default and
        /// visibility, and each other element named after a ValueValidationType member is handed,
        /// as a subtree, to ReadValidation.
        /// </summary>
        public virtual void ApplyExtension ( XmlReader xmlReader )
        {
            if ( xmlReader != null )
            {
                while ( xmlReader.Read() )
                {
                    if ( xmlReader.NodeType == XmlNodeType.Element )
                    {
                        if ( xmlReader.LocalName == "Field" )
                        {
                            if ( xmlReader.HasAttributes )
                            {
                                for ( Int32 i = 0; i < xmlReader.AttributeCount; i++ )
                                {
                                    xmlReader.MoveToAttribute( i );
                                    switch ( xmlReader.LocalName )
                                    {
                                        case "DefaultValue":
                                            // The reader is on the attribute, so ReadDefaultValue
                                            // converts the attribute's text to the field's CLR
                                            // type.
                                            this.ReadDefaultValue( xmlReader );
                                            break;
                                        case "ID":
                                            xmlReader.ReadContentAsInt();
                                            break;
                                        case "IsVisible":
                                            this.IsVisible = xmlReader.ReadContentAsBoolean();
                                            break;
                                    }
                                }
                                // Moving back to the element before the next Read keeps the outer
                                // loop walking elements rather than attributes.
                                xmlReader.MoveToElement();
                            }
                        }
                        else
                        {
                            if ( Enum.TryParse( xmlReader.LocalName, out ValueValidationType validationType ) )
                            {
                                // The subtree reader starts before this element, so the first Read
                                // in ReadValidation lands on the element itself and takes its name
                                // as the rule kind; reading the subtree to its end lets the outer
                                // loop continue after this element.
                                this.ReadValidation( xmlReader.ReadSubtree() );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null value removes the rule of that kind. A non-null value either creates a rule,
        /// taking the given descriptor or else the manager's default for this field type and rule
        /// kind, or updates the existing rule, replacing its descriptor only when one is given. For
        /// example, MinValue = 5 and then MinValue = 10 leave one Min rule holding 10 with its
        /// first descriptor, and a later MinValue = null removes that rule.
        /// </summary>
        protected void AddValidation ( ValueValidationType type, Object value, String descriptorID = null )
        {
            if ( value == null )
            {
                if ( this._Validations.ContainsKey( type ) )
                {
                    this._Validations.Remove( type );
                }
            }
            else
            {
                if ( !this._Validations.TryGetValue( type, out FieldValidation validation ) )
                {
                    validation = new FieldValidation( type )
                    {
                        Value = value,
                        DescriptorID = descriptorID ?? DataDiagnosticsManager.Instance.GetDefaultDescriptor( this.Type, type )
                    };
                    this._Validations.Add( type, validation );
                }
                else
                {
                    validation.Value = value;
                    // The existing descriptor is preferred over the default, so a descriptor read
                    // earlier from XML survives later value changes.
                    validation.DescriptorID = descriptorID ?? validation.DescriptorID ??
                        DataDiagnosticsManager.Instance.GetDefaultDescriptor( this.Type, type );
                }
            }
        }
        /// <summary>
        /// Converts the current node's text with ReadContentAs to UnderlyingCLRType, for example to
        /// Int32 for VrIntegerField, then assigns Default, which also records a Default rule; text
        /// that cannot be converted throws.
        /// </summary>
        public virtual void ReadDefaultValue ( XmlReader xmlReader )
        {
            if ( xmlReader != null )
            {
                this.Default = xmlReader.ReadContentAs( this.UnderlyingCLRType, null );
            }
        }
        /// <summary>
        /// Takes the first element whose name parses as a ValueValidationType as the rule kind, and
        /// collects DiagID and Value text only after it; later elements naming a kind are ignored.
        /// The value is stored as a string, and when no Value element appears the null value
        /// removes any existing rule of that kind. For example, a Max element holding Value 12 and
        /// DiagID D1 yields a Max rule with the string 12 and descriptor D1.
        /// </summary>
        public virtual void ReadValidation ( XmlReader xmlReader )
        {
            ValueValidationType? validationType = null;
            Object value = null;
            String descriptorID = null;
            if ( xmlReader != null )
            {
                while ( xmlReader.Read() )
                {
                    if ( xmlReader.NodeType == XmlNodeType.Element )
                    {
                        switch ( xmlReader.LocalName )
                        {
                            case "DiagID":
                                if ( validationType.HasValue )
                                {
                                    descriptorID = ReadElementText( xmlReader );
                                }
                                break;
                            case "Value":
                                if ( validationType.HasValue )
                                {
                                    value = ReadElementText( xmlReader );
                                }
                                break;
                            default:
                                if ( !validationType.HasValue && Enum.TryParse( xmlReader.LocalName, out ValueValidationType validationType_ ) )
                                {
                                    validationType = validationType_;
                                }
                                break;
                        }
                    }
                }
            }
            // When no element named a rule kind, the field is left unchanged.
            if ( validationType.HasValue )
            {
                this.AddValidation( validationType.Value, value, descriptorID );
            }
        }

        /// <summary>
        /// Reads the text content of the current element and leaves the reader on its end tag.
        /// </summary>
        private static String ReadElementText ( XmlReader xmlReader )
        {
            // Going through a subtree leaves the caller's reader on the end tag;
            // ReadElementContentAsString on the caller's reader would move past it, and the Read
            // in ReadValidation's loop would then skip the next sibling, such as a following
            // DiagID.
            using ( XmlReader subtree = xmlReader.ReadSubtree() )
            {
                // The first Read moves the new subtree reader from its initial state onto the
                // element.
                subtree.Read();
                return subtree.ReadElementContentAsString();
            }
        }

        #region Instance Message Properties

        /// <summary>
        /// Keyed by rule kind, so each kind holds at most one rule; typed properties, Default and
        /// the XML readers all write here through AddValidation.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        protected readonly IDictionary<ValueValidationType, FieldValidation> _Validations = new Dictionary<ValueValidationType, FieldValidation>();
        private InputType _Input = InputType.Unspecified;

        /// <summary>
        /// The type that ReadDefaultValue converts default text into.
        /// </summary>
        internal abstract Type UnderlyingCLRType { get; }

        #endregion

        #region IBaseItem Members

        public abstract ValType Type { get; }

        #endregion

        #region IValueItem Members

        public Byte ID { get; private set; }

        /// <summary>
        /// Every assignment, even of the same value, runs OnSetInputType, which subclasses use to
        /// reset and apply input-specific masks and lengths.
        /// </summary>
        public InputType Input
        {
            get {
                return this._Input;
            }
            set
            {
                this._Input = value;
                this.OnSetInputType();
            }
        }

        protected virtual void OnSetInputType ()
        {
        }

        public IEnumerable<IValidationProperty> Validation
        {
            get
            {
                // Rules whose value is null are left out; AddValidation removes rather than stores
                // nulls, so only a value set directly on a rule can be null here. Ordering follows
                // the enum's numeric values.
                return from x in this._Validations.Values where x.Value != null orderby x.Type select x;
            }
        }

        public Boolean IsEnabled { get; set; }
        public Boolean IsVisible { get; set; }
        
        public Object Object
        {
            get
            {
                return null;
            }
        }

        private Object _Default;
        public Object Default
        {
            get {
                return this._Default;
            }
            set
            {
                // Assigning null removes the Default rule.
                this._Default = value;
                this.AddValidation( ValueValidationType.Default, this._Default );
            }
        }

        public Boolean Required
        {
            get
            {
                // False when no Required rule exists; otherwise the rule's value is cast to
                // Boolean.
                IValidationProperty validation = this.Validation.FirstOrDefault(
                    q => q.Type == ValueValidationType.Required );
                return validation != null && ( Boolean ) validation.Value;
            }
        }
        public String ObjectString
        {
            get
            {
                return this.Object == null ? null : this.Object.ToString();
            }
        }

        #endregion
    }

    internal class VrBooleanField : VrField, IValueBoolean
    {
        internal VrBooleanField ( Byte index ) : base( index )
        {
        }

        #region VrItem Member Overrides

        public override ValType Type => ValType.Boolean;

        #endregion

        #region IValueBoolean Members

        public Boolean? Value
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                // Default text is read as an XML boolean, so true, false, 1 and 0 are accepted.
                return typeof( Boolean );
            }
        }

        #endregion
    }
    internal class VrDateField : VrField, IValueDate
    {
        internal VrDateField ( Byte index ) : base( index )
        {
        }

        #region VrItem Member Overrides

        public override ValType Type => ValType.Date;

        #endregion

        #region IValueDate Members

        public DateTime? Value
        {
            get
            {
                return null;
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime? _MinDate;
        /// <summary>
        /// The setter is private, and within this class only ApplyKeywordRuleImpl assigns the date
        /// bounds.
        /// </summary>
        public DateTime? MinDate
        {
            get {
                return this._MinDate;
            }
            private set
            {
                this._MinDate = value;
                this.AddValidation( ValueValidationType.Min, value );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime? _MaxDate;
        public DateTime? MaxDate
        {
            get {
                return this._MaxDate;
            }
            private set
            {
                this._MaxDate = value;
                this.AddValidation( ValueValidationType.Max, value );
            }
        }
        #endregion

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                return typeof( DateTime );
            }
        }

        /// <summary>
        /// Bounds are whole calendar years around the tax context's year Y: rule 21 sets only the
        /// upper bound, Dec 31 of Y+2, and keeps any lower bound; 28 allows Jan 1 of Y to Dec 31 of
        /// Y+1; 31 allows Y-1 through Y; 33 allows Y only. Other numbers change nothing.
        /// </summary>
        protected override void ApplyKeywordRuleImpl ( ITaxContext taxContext, Int32 kwRule )
        {
            switch ( kwRule )
            {
                case 21:
                    this.MaxDate = new DateTime( ( Int16 ) taxContext.Year + 2, 12, 31 );
                    break;
                case 28:
                    this.MinDate = new DateTime( ( Int16 ) taxContext.Year, 1, 1 );
                    this.MaxDate = new DateTime( ( Int16 ) taxContext.Year + 1, 12, 31 );
                    break;
                case 31:
                    this.MinDate = new DateTime( ( Int16 ) taxContext.Year - 1, 1, 1 );
                    this.MaxDate = new DateTime( ( Int16 ) taxContext.Year, 12, 31 );
                    break;
                case 33:
                    this.MinDate = new DateTime( ( Int16 ) taxContext.Year, 1, 1 );
                    this.MaxDate = new DateTime( ( Int16 ) taxContext.Year, 12, 31 );
                    break;
            }
        }
        #endregion
    }
    internal class VrCurrencyField : VrField, IValueDecimal
    {
        internal VrCurrencyField ( Byte index ) : base( index )
        {
        }

        #region VrItem Member Overrides

        public override ValType Type => ValType.Currency;

        #endregion

        #region VrField Member Overrides

        protected override void OnSetInputType ()
        {
            // Any Input assignment, whatever its value, sets this same amount mask and with it a
            // Mask rule.
            this.AmountMask = "#10.2";
        }

        #endregion

        #region IValueDecimal Members

        public Decimal? Value => null;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Decimal? _MinValue;
        public Decimal? MinValue
        {
            get {
                return this._MinValue;
            }
            set
            {
                this._MinValue = value;
                this.AddValidation( ValueValidationType.Min, value );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Decimal? _MaxValue;
        public Decimal? MaxValue
        {
            get {
                return this._MaxValue;
            }
            set
            {
                this._MaxValue = value;
                this.AddValidation( ValueValidationType.Max, value );
            }
        }

        private String _AmountMask;
        public String AmountMask
        {
            get {
                return this._AmountMask;
            }
            set
            {
                this._AmountMask = value;
                this.AddValidation( ValueValidationType.Mask, value );
            }
        }
        #endregion

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                return typeof( Decimal );
            }
        }
        #endregion
    }
    internal class VrFloatField : VrField, IValueFloat
    {
        internal VrFloatField ( Byte index ) : base( index )
        {
        }

        #region VrItem Member Overrides

        public override ValType Type => ValType.Float;

        #endregion

        #region IValueFloat Members

        public Double? Value => null;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Double? _MinValue;
        public Double? MinValue
        {
            get {
                return this._MinValue;
            }
            internal set
            {
                this._MinValue = value;
                this.AddValidation( ValueValidationType.Min, value );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Double? _MaxValue;
        public Double? MaxValue
        {
            get {
                return this._MaxValue;
            }
            internal set
            {
                this._MaxValue = value;
                this.AddValidation( ValueValidationType.Max, value );
            }
        }

        #endregion

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                return typeof( Double );
            }
        }

        #endregion
    }
    internal class VrIntegerField : VrField, IValueInteger
    {
        internal VrIntegerField ( Byte index ) : base( index )
        {
        }

        #region VrItem Member Overrides

        public override ValType Type => ValType.Integer;

        #endregion

        #region IValueInteger Members

        public Int32? Value => null;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Int32? _MinValue;
        public Int32? MinValue
        {
            get {
                return this._MinValue;
            }
            set
            {
                this._MinValue = value;
                this.AddValidation( ValueValidationType.Min, value );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Int32? _MaxValue;
        public Int32? MaxValue
        {
            get {
                return this._MaxValue;
            }
            set
            {
                this._MaxValue = value;
                this.AddValidation( ValueValidationType.Max, value );
            }
        }

        #endregion

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                return typeof( Int32 );
            }
        }

        #endregion
    }
    internal class VrEnumField : VrField, IValueEnum
    {
        internal VrEnumField ( Byte index ) : base( index )
        {
        }

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                // Default values for enum fields are read as UInt16 codes, so a default must be a
                // whole number from 0 to 65535.
                return typeof( UInt16 );
            }
        }
        #endregion

        #region VrItem Member Overrides

        public override ValType Type => ValType.Enum;

        #endregion

        #region IValueEnum Members

        public UInt16? Value => null;

        #endregion
    }
    internal class VrStringField : VrField, IValueString
    {
        internal VrStringField ( Byte index ) : base( index )
        {
        }

        #region VrItem Member Overrides

        public override ValType Type => ValType.String;

        #endregion

        #region VrField Member Overrides

        internal override Type UnderlyingCLRType
        {
            get
            {
                return typeof( String );
            }
        }

        protected override void OnSetInputType ()
        {
            // Clearing all four string constraints first also removes their rules, so changing
            // from Zip to Phone leaves no MaxLength of 7 behind; an input type without a case ends
            // with none of them.
            this.Mask = null;
            this.Regex = null;
            this.MinLength = null;
            this.MaxLength = null;

            switch ( this.Input )
            {
                case InputType.Phone:
                    this.Mask = "(NNN) NNN-NNNN";
                    break;
                case InputType.Zip:
                    this.Mask = ">l1#>l1 #>l1#";
                    this.MaxLength = 7;
                    break;
                case InputType.Ssn:
                    this.Mask = "###-###-###";
                    this.MaxLength = 11;
                    this.Regex = @"^\d{3}-?\d{3}-?\d{3}$";
                    break;
            }
        }

        /// <summary>
        /// Most cases set a regex with a matching mask and leave length limits alone; rules 8 and
        /// 51 go through Input instead, which first clears the other string constraints.
        /// </summary>
        protected override void ApplyKeywordRuleImpl ( ITaxContext taxContext, Int32 kwRule )
        {
            switch ( kwRule )
            {
                case 2:
                    this.Regex = "^[A-Z]{3}-\\d{5}-\\d$";
                    this.Mask = "LLL-#####-#";
                    break;
                case 3:
                    this.Regex = "^\\d{8}$";
                    this.Mask = "########";
                    break;
                case 4:
                    this.Regex = "^\\d{3}$";
                    this.Mask = "###";
                    break;
                case 5:
                    this.Regex = "^\\d{5}$";
                    this.Mask = "#####";
                    break;
                case 7:
                    this.Regex = "^[A-Z]-\\d{5}$";
                    this.Mask = "L-#####";
                    break;
                case 8:
                    // The Input setter runs OnSetInputType, which replaces any mask, regex and
                    // lengths with the phone mask.
                    this.Input = InputType.Phone;
                    break;
                case 10:
                    this.Regex = "^\\d{4}$";
                    this.Mask = "####";
                    break;
                case 13:
                    this.Regex = "^\\d{10}[A-Z]{2}\\d{4}$";
                    this.Mask = "##########LL####";
                    break;
                case 14:
                    // Only a regex is set, so any existing mask stays.
                    this.Regex = @"^QAF\s99\s\d{5}$";
                    break;
                case 22:
                    // Copies the upper length to the lower, requiring an exact length; with
                    // MaxLength null this removes the Min rule instead. For example, after Input =
                    // Zip both become 7.
                    this.MinLength = this.MaxLength;
                    break;
                case 34:
                    this.Regex = "^[A-Z]{2}\\d{7}$";
                    this.Mask = "LL#######";
                    break;
                case 35:
                    this.Regex = "^[A-Z]{2}\\d{6}$";
                    this.Mask = "LL######";
                    break;
                case 51:
                    // Input has to be set before Regex, because OnSetInputType clears Regex.
                    this.Input = InputType.Email;
                    this.Regex = @"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}\b";
                    break;
            }
        }

        #endregion

        #region IValueString Members

        public String Value
        {
            get
            {
                return null;
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private String _Regex;
        public String Regex
        {
            get {
                return this._Regex;
            }
            set
            {
                this._Regex = value;
                this.AddValidation( ValueValidationType.RegEx, value );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private String _Mask;
        public String Mask
        {
            get {
                return this._Mask;
            }
            set
            {
                this._Mask = value;
                this.AddValidation( ValueValidationType.Mask, value );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Int32? _MinLength;
        public Int32? MinLength
        {
            get {
                return this._MinLength;
            }
            set
            {
                this._MinLength = value;
                // Lengths are stored under the same Min and Max kinds that numeric fields use for
                // their value bounds.
                this.AddValidation( ValueValidationType.Min, value );
            }
        }

        private Int32? _MaxLength;
        public Int32? MaxLength
        {
            get {
                return this._MaxLength;
            }
            set
            {
                this._MaxLength = value;
                this.AddValidation( ValueValidationType.Max, value );
            }
        }
        #endregion
    }
}
