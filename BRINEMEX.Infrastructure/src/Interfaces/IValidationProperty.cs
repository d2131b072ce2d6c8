/*
 * One validation rule on a value: its type, value, parameter string, descriptor id and relevance
 * condition.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValidationProperty
    {
        ValueValidationType Type { get; }
        object Value { get; }
        string Param { get; }
        string DescriptorID { get; }
        IRelevance Relevance { get; }
    }
}
