/*
 * A keyed resource whose untyped Value is described by its ValType.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using BRINEMEX.Infrastructure.Enums;

    /// <summary>
    /// Resource item.
    /// </summary>
    public interface IResourceItem {
        string Key { get; }

        ValType Type { get; }

        object Value { get; }
    }
}
