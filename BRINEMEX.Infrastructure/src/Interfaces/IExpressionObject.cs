using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// It is the lowest primitive of object identification hopefully
    /// it is not needed.
    /// </summary>
    public interface IExpressionObject : IExpressionPart {
        /// <summary>
        /// Gets the type of the object is this needed?
        /// </summary>
        /// <value>The type of the get object.</value>
        ExpressionObjectType GetObjectType { get; }

        /// <summary>
        /// Get the object ID.
        /// </summary>
        /// <value>The path.</value>
        /// <remarks>
        /// Strings of type text
        /// </remarks>
        IdentifierPath GetPath { get; }

        /// <summary>
        /// The wandering keyword that might be part of the
        /// expression
        /// </summary>
        /// <value>The get input.</value>
        Identifier GetInput { get; }

        /// <summary>
        /// Gets the property that will evaluate for the object
        /// </summary>
        /// <value>The property.</value>
        ExpressionProperty GetProperty { get; }

        /// <summary>
        /// The filter is the enumeration value that is being queried
        /// if the property is something requiring one
        /// </summary>
        /// <value>The get index.</value>
        Identifier GetFilter { get; }
    }
}
