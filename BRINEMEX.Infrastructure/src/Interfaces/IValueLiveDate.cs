/*
 * Live date value that hides the IValueDate members with a settable value and settable minimum and
 * maximum dates.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveDate : IValueDate
    {
        new DateTime? Value { get; set; } //dynamic
        new DateTime? MinDate { get; set; } //dynamic
        new DateTime? MaxDate { get; set; } //dynamic
    }
}
