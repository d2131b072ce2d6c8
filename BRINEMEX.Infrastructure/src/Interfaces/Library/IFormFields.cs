/*
 * Collection of field sources for a form, grown one source at a time by AddFieldSource.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    public interface IFormFields
    {
        IEnumerable<IFieldSource> FieldsSource { get; }

        void AddFieldSource(IFieldSource fieldSource);
    }
}
