/*
 * Reads named images from the assembly's embedded resources through one shared ResourceManager.
 */
using System.Drawing;
using System.Resources;

namespace SolnoRix.Client.MailServer.Admin
{
    /// <summary>
    /// The images kept in Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager("SolnoRix.Client.MailServer.Admin.Resources", typeof(Resources).Assembly);

        internal static Bitmap BottomBarImage
        {
            // GetObject returns null when no resource has this name, and the cast then yields a
            // null Bitmap.
            get { return (Bitmap)ResourceManager.GetObject("BottomBarImage"); }
        }
    }
}
