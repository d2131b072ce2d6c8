using System;

namespace BRINEMEX.Infrastructure.Configuration
{
    /// <summary>
    /// Delegate for registering a cursor instance built from a model.
    /// </summary>
    /// <param name="type">The instance type, which is defined by its contract interface.</param>
    /// <param name="name">The cursor name.</param>
    /// <param name="instance">The instance to register.</param>
    public delegate void RegisterInstanceDelegate(Type type, string name, object instance);
}
