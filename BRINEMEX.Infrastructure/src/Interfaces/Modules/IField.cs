/*
 * Calculation field with an id, a settable instance and value, child fields, a value type and a
 * calculation value code.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface IField
    {
        int ID { get; }
        short? Instance { get; set; }
        object Value { get; set; }
        IEnumerable<IField> GetChildren { get; }
        ValType Type { get; }

        CalcValueCode Code { get; }
    }
}
