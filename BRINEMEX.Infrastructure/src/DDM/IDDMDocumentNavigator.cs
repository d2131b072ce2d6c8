using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents an #IDDMDocument navigator.
    /// </summary>
    public interface IDDMDocumentNavigator
    {
        /// <summary>
        /// Gets the underlying #IDDMDocument being navigated
        /// </summary>
        IDDMDocument UnderlyingDocument { get; }

        // all these must be AFTER MoveToValue

        /// <summary>
        /// Gets the location on the current item.
        /// </summary>
        /// <remarks>
        /// Must be called after #MoveToValue, #HasData indicates whether the value item is no-data, 
        /// in which case #MoveToValue will return true and current location will be located.
        /// </remarks>
        /// <returns>The current location.</returns>
        ILocation GetCurrentLocation();

        /// <summary>
        /// Gets a flag indicating whether current value item has any data
        /// </summary>
        /// <remarks>
        /// This flag may be accessed before value is moved to, since not every
        /// value item is stored. The flag will, in this case, indicate default value.
        /// </remarks>
        bool HasData { get; }

        /// <summary>
        /// Turns to the next value, depending on the requested.
        /// </summary>
        /// <remarks>
        /// Before moving to value, the term value should be assigned.
        /// #GetData* methods return the value corresponding to the type requested.
        /// </remarks>
        /// <returns>If found, returns true and the navigator is moved to that value item.</returns>
        bool MoveToValue(ValType type);

        /// <summary>
        /// Attempt to cast the value as a boolean
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        bool? GetBooleanValue();

        /// <summary>
        /// Attempt to cast the value as a date
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        DateTime? GetDateValue();

        /// <summary>
        /// Attempt to cast the value as a currency
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        decimal? GetCurrencyValue();

        /// <summary>
        /// Attempt to cast the value as a float
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        double? GetFloatValue();

        /// <summary>
        /// Attempt to cast the value as an integer
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        int? GetIntegerValue();

        /// <summary>
        /// Attempt to cast the value as an enumeration
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        ushort? GetEnumValue();

        /// <summary>
        /// Attempt to cast the value as a string
        /// </summary>
        /// <returns>The value if successful, otherwise null.</returns>
        string GetStringValue();
    }
}
