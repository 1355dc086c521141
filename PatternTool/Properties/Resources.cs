// The images that the Pattern Tool names, from Resources.resx (blank placeholders for missing art).
using System.Drawing;
using System.Resources;

namespace PatternTool.Properties
{
    /// <summary>
    /// Each property looks its image up by name through Manager on every read; this class keeps no
    /// copy of it.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name has to match the resources embedded in this assembly, or every GetObject
        /// call throws MissingManifestResourceException.
        /// </summary>
        static readonly ResourceManager Manager = new ResourceManager("PatternTool.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap browse { get { return Get("browse"); } }
        internal static Bitmap thumboverlay { get { return Get("thumboverlay"); } }
        internal static Bitmap exportarrow { get { return Get("exportarrow"); } }
        internal static Bitmap close { get { return Get("close"); } }
        internal static Bitmap preview { get { return Get("preview"); } }
        internal static Bitmap tsruploadnew { get { return Get("tsruploadnew"); } }
        internal static Bitmap uiback1 { get { return Get("uiback1"); } }

        static Bitmap Get(string name)
        {
            // A name that is not in the resources gives null, and the cast passes that null on; an
            // entry that is not a Bitmap makes the cast throw InvalidCastException.
            return (Bitmap)Manager.GetObject(name);
        }
    }
}
