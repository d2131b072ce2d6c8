/*
 * Named, typed resource value with a flag that says whether it is compressed.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    public interface IResourceInstance
    {
        string Name { get; }
        string Type { get; }
        string Value { get; }
        bool Compressed { get; }
    }
}
