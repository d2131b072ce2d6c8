namespace BRINEMEX.Infrastructure.Interfaces.Misc
{
    /// <summary>
    /// Supports cloning, which creates a new instance of a class with the same value as an existing instance.
    /// </summary>
    public interface ICloneable_<TClass> where TClass : class
    {
        /// <summary>
        /// Creates a new instance of implementing class with the same value as the inital instance.
        /// </summary>
        /// <returns>A new instance with the same values.</returns>
        TClass Clone();
    }
}
