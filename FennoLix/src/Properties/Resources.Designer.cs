namespace FennoLix.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the header arrows of the main window).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() { }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("FennoLix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap a_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("a_down", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap a_up
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("a_up", resourceCulture))); }
        }
    }
}
