namespace BRINEMEX.Infrastructure.Interfaces {

    using System.Globalization;

    /// <summary>
    /// Resource provider.
    /// </summary>
    /// <remarks>
    /// Some objects contain resources that won't be available to the shared library, in those
    /// cases it calls the local interface.
    /// </remarks>
    public interface IResourceProvider {
        /// <summary>
        /// Gets the assets.
        /// </summary>
        /// <value>The assets.</value>
        object Assets { get; }

        /// <summary>
        /// Gets a string resource.
        /// </summary>
        /// <returns>The string resource.</returns>
        /// <param name="key">Key.</param>
        /// <param name="culutre">Culture.</param>
        string GetStringResource(string key, CultureInfo culutre = null);
    }
}
