/*
 * Date value item with a nullable value and optional minimum and maximum dates.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueDate : IValueItem
    {
        DateTime? Value { get; }
        DateTime? MinDate { get; }
        DateTime? MaxDate { get; }
    }
}
