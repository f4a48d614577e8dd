/*
 * Builds a three-level folder path under the machine-wide common application data directory
 * (manufacturer, then product, then application), creates any level that is missing, and exposes
 * the deepest level as DataFolder.
 */
using System;
using System.IO;

namespace SolnoRix.Configuration
{
    public class ApplicationDataFolder
    {
        public ApplicationDataFolder(string manufacturerName, string productName, string applicationName)
        {
            // Get/Create manufacturer folder in Application Data directory, use this as the base for our file storage
            var manufacturerRootFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), manufacturerName));
            CreateDirectory(manufacturerRootFolder);

            // Get/Create product subfolder
            var productRootFolder = new DirectoryInfo(Path.Combine(manufacturerRootFolder.FullName, productName));
            CreateDirectory(productRootFolder);

            // Get/Create application subfolder
            DataFolder = new DirectoryInfo(Path.Combine(productRootFolder.FullName, applicationName));
            CreateDirectory(DataFolder);
        }

        public DirectoryInfo DataFolder { get; private set; }

        protected static void CreateDirectory(DirectoryInfo di)
        {
            // Refresh drops the cached state so Exists reflects the disk now. The second Refresh
            // after Create makes the caller's DirectoryInfo report Exists as true.
            di.Refresh();
            if (di.Exists == false)
            {
                di.Create();
                di.Refresh();
            }
        }
    }
}
