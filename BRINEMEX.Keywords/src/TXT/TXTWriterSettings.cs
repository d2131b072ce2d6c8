namespace BRINEMEX.Keywords.TXT
{
    /// <summary>
    /// Settings used to configure the txt writer
    /// </summary>
    public sealed class TXTWriterSettings
    {
        /// <summary>
        /// One shared default instance; changing its properties affects every writer built without
        /// settings.
        /// </summary>
        private static readonly TXTWriterSettings _Default = new TXTWriterSettings();

        /// <summary>
        /// Initializes the writer settings with defaults
        /// </summary>
        public TXTWriterSettings ()
        {
            this.ShowKeywordName = false;
        }

        /// <summary>
        /// Gets the default set of writer settings
        /// </summary>
        public static TXTWriterSettings Default
        {
            // Returns the same instance on every call.
            get { return _Default; }
        }

        /// <summary>
        /// Gets or sets value indicating whether or not to include keyword names (vs. keyword IDs)
        /// </summary>
        /// <remarks>If no information is available in the keyword dictionary, the keyword ID will be used regardless of the value of ShowKeywordName</remarks>
        public bool ShowKeywordName { get; set; }
    }
}
