/*
 * Plain stored value: a byte id, a value type and the value as a string.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueData
    {
        byte ID { get; }
        ValType Type { get; }
        string Value { get; }
    }
}
