/*
 * Wraps a single IValueLive item so that expressions can read and write its value and its display
 * and validation settings. The constructor stores the item and registers this helper as the item's
 * back-reference. GetProperty turns the item's current settings into IExpressionValue objects
 * through ExpressionFactory. SetProperty writes Value, Visible and Enabled back to the item, then
 * passes the change on to subscribers starting from the root and to the attached layouts. Cleanup
 * releases the item before the base class cleanup runs.
 */
namespace BRINEMEX.Expression
{
    using System;

    using BRINEMEX.Factory;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Represent a Value OM entity working through Factory
    /// </summary>
    public class ValueHelper : BaseHelper, IValueHelper
    {
        /// <summary>
        /// Private properties
        /// </summary>
        #region Object instance & type

        /// <summary>
        /// Gets or sets the item linked to
        /// </summary>
        readonly IValueLive link;

        /// <summary>
        /// Gets class type
        /// </summary>
        public override HelperType Type
        {
            get
            {
                // This fixed kind tells callers working through the base type that the helper
                // wraps a single value item.
                return HelperType.Value;
            }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="ValueHelper"/> class.
        /// </summary>
        /// <param name="parent">Parent container</param>
        /// <param name="link">Link the value helper refers to</param>
        /// <param name="layout">Layout that helper belongs to</param>
        public ValueHelper(IStructureHelper parent, IValueLive link, IViewHelper layout)
            : base(parent, layout)
        {
            this.link = link;
            // A null link is accepted here, and GetProperty and SetProperty then return null or
            // false. The Value setter still reaches through the link, so it needs one.
            if (this.link != null)
            {
                // The back-reference lets the value item reach the helper that wraps it.
                this.link.Link = this;
            }
        }

        #endregion

        #region bits&pieces

        /// <summary>
        /// The item this eh refers to.
        /// </summary>
        public IValueLive Link
        {
            get
            {
                return this.link;
            }
        }
        /// <summary>
        /// Return the object value, if there is one
        /// </summary>
        public object Value
        {
            get
            {
                // Reads the raw object. GetProperty(Value) reads ObjectString instead and rebuilds
                // a typed value from that string.
                return this.Link == null ? null : this.Link.Object;
            }

            set
            {
                // The write goes to the item first, so the parent is marked dirty and subscribers
                // are notified only after the new value is in place.
                this.Link.Object = value;
                (this.Parent as IStructureHelper).SetDirty();
                // NotifyChange triggers this helper's own subscribers and both layouts. The next
                // line then triggers the parent's subscribers, starting from the same root.
                this.NotifyChange(ExpressionProperty.Value);
                (this.Parent as IStructureHelper).TriggerSubscribersProperty(Parent.GetRoot(), ExpressionProperty.Value);
            }
        }
        #endregion

        #region get / set

        /// <summary>
        /// Get the starting value of affected property
        /// </summary>
        /// <param name="prop">Property</param>
        /// <returns>Variant as starting value</returns>
        public override IExpressionValue GetProperty(ExpressionProperty prop)
        {
            // With no linked item, every property reads as null.
            if (this.Link == null) return null;
            IExpressionValue result = null;

            switch (prop)
            {
                case ExpressionProperty.Value:
                    // The value is rebuilt from the item's type and its string form, so an Integer
                    // item holding 5 yields CreateValue(Integer, "5").
                    result = ExpressionFactory.CreateValue(this.Link.Type, this.Link.ObjectString);
                    break;
                case ExpressionProperty.Visible:
                    result = ExpressionFactory.CreateValue(ValType.Boolean, this.Link.IsVisible);
                    break;
                case ExpressionProperty.Enabled:
                    result = ExpressionFactory.CreateValue(ValType.Boolean, this.Link.IsEnabled);
                    break;
                case ExpressionProperty.Required:
                    // The Required setting is passed through as it is, wrapped with a String value
                    // type.
                    result = ExpressionFactory.CreateValue(ValType.String, this.Link.Required);
                    break;
                case ExpressionProperty.Pattern:
                    // Pattern and Mask exist only on string items. For any other type the result
                    // stays null.
                    if (this.Link.Type == ValType.String)
                        result = ExpressionFactory.CreateValue(ValType.String, (this.Link as IValueString).Regex);
                    break;
                case ExpressionProperty.Mask:
                    if (this.Link.Type == ValType.String)
                        result = ExpressionFactory.CreateValue(ValType.String, (this.Link as IValueString).Mask);
                    break;
                case ExpressionProperty.MinData:
                    // The lower bound depends on the item type. Each case casts the link to its
                    // type-specific interface, so an Integer item with MinValue 0 yields
                    // CreateValue(Integer, 0). Boolean items and any unlisted type give null.
                    switch (this.Link.Type)
                    {
                        case ValType.Boolean:
                            break;
                        case ValType.String:
                            // For strings the lower bound is the minimum length, not a value.
                            result = ExpressionFactory.CreateValue(ValType.String, (this.Link as IValueString).MinLength);
                            break;
                        case ValType.Currency:
                            result = ExpressionFactory.CreateValue(ValType.Currency, (this.Link as IValueDecimal).MinValue);
                            break;
                        case ValType.Date:
                            result = ExpressionFactory.CreateValue(ValType.Date, (this.Link as IValueDate).MinDate);
                            break;
                        case ValType.Float:
                            result = ExpressionFactory.CreateValue(ValType.Float, (this.Link as IValueFloat).MinValue);
                            break;
                        case ValType.Integer:
                            result = ExpressionFactory.CreateValue(ValType.Integer, (this.Link as IValueInteger).MinValue);
                            break;
                    }
                    break;
                case ExpressionProperty.MaxData:
                    // This mirrors MinData. It reads MaxLength, MaxValue or MaxDate according to
                    // the item type, and leaves null for Boolean items and any unlisted type.
                    switch (this.Link.Type)
                    {
                        case ValType.Boolean:
                            break;
                        case ValType.String:
                            result = ExpressionFactory.CreateValue(ValType.String, (this.Link as IValueString).MaxLength);
                            break;
                        case ValType.Currency:
                            result = ExpressionFactory.CreateValue(ValType.Currency, (this.Link as IValueDecimal).MaxValue);
                            break;
                        case ValType.Date:
                            result = ExpressionFactory.CreateValue(ValType.Date, (this.Link as IValueDate).MaxDate);
                            break;
                        case ValType.Float:
                            result = ExpressionFactory.CreateValue(ValType.Float, (this.Link as IValueFloat).MaxValue);
                            break;
                        case ValType.Integer:
                            result = ExpressionFactory.CreateValue(ValType.Integer, (this.Link as IValueInteger).MaxValue);
                            break;
                    }
                    break;
                // The font, brush, background and style properties return null here.
                case ExpressionProperty.Font:
                    break;
                case ExpressionProperty.FontBrush:
                    break;
                case ExpressionProperty.Background:
                    break;
                case ExpressionProperty.Background2:
                    break;
                case ExpressionProperty.NegativeStyle:
                    break;
                case ExpressionProperty.NulValueStyle:
                    break;
            }
            // The result is null for any property or type combination that no case fills in.
            return result;
        }

        /// <summary>
        /// Set a property 
        /// </summary>
        /// <param name="prop">Which one, dah?</param>
        /// <param name="setter">Data</param>
        /// <param name="triggered">True if and only If the change originates through the parameter, false if through code. This last one triggers expression recalclations!</param>
        /// <returns></returns>
        public override bool SetProperty(ExpressionProperty prop, object setter, bool triggered)
        {
            // Without a linked item, nothing is written and the call reports failure.
            if (this.Link == null) return false;

            bool result = false;
            switch (prop)
            {
                case ExpressionProperty.Value:
                    // This goes through the Value setter, which already marks the parent dirty and
                    // notifies. Returning here skips the notification at the end, so subscribers
                    // are not triggered twice.
                    this.Value = setter;
                    return true;
                case ExpressionProperty.Visible:
                    // If the setter cannot be converted to a boolean, the exception is swallowed.
                    // The result stays false and no change notification is sent.
                    try
                    {
                        this.Link.IsVisible = Conversion.ConvertToBoolean(setter);
                        result = true;
                    }
                    catch
                    {
                    }
                    break;
                // Handled the same way as Visible, but writes IsEnabled.
                case ExpressionProperty.Enabled:
                    try
                    {
                        this.Link.IsEnabled = Conversion.ConvertToBoolean(setter);
                        result = true;
                    }
                    catch
                    {
                    }
                    break;
                case ExpressionProperty.Required:

                    throw new NotImplementedException();
                case ExpressionProperty.Pattern:
                    throw new NotImplementedException();
                case ExpressionProperty.Mask:
                    throw new NotImplementedException();
                case ExpressionProperty.MinData:
                    throw new NotImplementedException();
                case ExpressionProperty.MaxData:
                    throw new NotImplementedException();
            }
            // Only a successful write notifies. Properties not matched by a case fall through with
            // false and send no notification.
            if (result)
            {
                this.NotifyChange(prop);
            }
            return result;
        }

        /// <summary>
        /// A change - most likely invoked from the View layer - has been forced, tot trigger expression calculations and re-run.
        /// </summary>
        /// <param name="prop">The property in mention</param>
        public void NotifyChange(ExpressionProperty prop)
        {
            // Recalculation starts from the root, so subscribers anywhere in the structure can
            // react to this property.
            this.TriggerSubscribersProperty(this.Parent.GetRoot(), prop);
            // Both this helper's layout and the parent's layout are told of the change. Either one
            // may be absent.
            if(this.Layout != null) this.Layout.NotifyChange(prop);
            if (this.Parent.Layout != null) this.Parent.Layout.NotifyChange(prop);
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Clean Up if there is something to get rid off
        /// </summary>
        /// <param name="context"></param>
        public override void Cleanup(IRootHelper context)
        {
            // The linked item is cleaned up first, then the base class releases whatever it holds.
            if (this.link != null) this.link.CleanUp();
            base.Cleanup(context);
        }
        #endregion

        /// <summary>
        /// Although this is not yet implemented, it c hould be used for field level validation checks
        /// </summary>
        /// <param name="source"></param>
        public override void LinkTo(IBaseHelper source)
        {
            // Only stores the source as the comparison target. Nothing is checked at this point.
            this.LinkedCompare = source;
        }
    }
}
