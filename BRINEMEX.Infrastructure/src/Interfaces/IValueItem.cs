/*
 * IValueItem is the read-only shape shared by the typed values: id, type, input kind, validation
 * rules, enabled and visible flags, current and default object, required flag and string form.
 * IValueLive redeclares these members, makes IsEnabled, IsVisible and Object settable, and adds a
 * helper link and CleanUp.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueItem
    {
        byte ID { get; }
        ValType Type { get; }
        InputType Input { get; }
        IEnumerable<IValidationProperty> Validation { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        object Object { get; }
        object Default { get; }
        bool Required { get; }
        string ObjectString { get; }
    }
    public interface IValueLive : IValueItem
    {
        new byte ID { get; }
        new ValType Type { get; }
        new InputType Input { get; }
        new IEnumerable<IValidationProperty> Validation { get; }
        new bool IsEnabled { get; set; }
        new bool IsVisible { get; set; }
        new object Object { get; set; } //dynamic
        new IValueHelper Link { get; set; } //helper
        new string ObjectString { get; }
        void CleanUp();
    }
}
