/*
 * Builds the mail server's data folder on top of ApplicationDataFolder and makes sure its
 * subfolders exist. It calls CreateDirectory for a Transfer folder with Out and In children and
 * for a MailStore folder on every construction. The three names passed to the base constructor
 * come from MailServerDataFolderNames.
 */
using System.IO;
using SolnoRix.Configuration;

namespace SolnoRix.Client.MailServer.Configuration
{
    public class MailServerDataFolder : ApplicationDataFolder
    {
        private const string MAIL_STORE_FOLDER_NAME = "MailStore";
        private const string TRANSFER_FOLDER_NAME = "Transfer";
        private const string TRANSFER_OUT_FOLDER_NAME = "Out";
        private const string TRANSFER_IN_FOLDER_NAME = "In";

        public readonly DirectoryInfo MailStoreDirectory;
        public readonly DirectoryInfo TransferOutDirectory;
        public readonly DirectoryInfo TransferInDirectory;

        /// <summary>
        /// The base constructor runs first, so DataFolder is already set when the subfolder paths
        /// are combined from it.
        /// </summary>
        public MailServerDataFolder() : base(MailServerDataFolderNames.ManufacturerName, MailServerDataFolderNames.ProductName, MailServerDataFolderNames.ApplicationName)
        {
            var transferFolder = new DirectoryInfo(Path.Combine(DataFolder.FullName, TRANSFER_FOLDER_NAME));
            // The Transfer parent gets its CreateDirectory call before Out and In, which are
            // combined from its path.
            ApplicationDataFolder.CreateDirectory(transferFolder);

            TransferOutDirectory = new DirectoryInfo(Path.Combine(transferFolder.FullName, TRANSFER_OUT_FOLDER_NAME));
            ApplicationDataFolder.CreateDirectory(TransferOutDirectory);

            TransferInDirectory = new DirectoryInfo(Path.Combine(transferFolder.FullName, TRANSFER_IN_FOLDER_NAME));
            ApplicationDataFolder.CreateDirectory(TransferInDirectory);

            MailStoreDirectory = new DirectoryInfo(Path.Combine(DataFolder.FullName, MAIL_STORE_FOLDER_NAME));
            ApplicationDataFolder.CreateDirectory(MailStoreDirectory);
        }
    }
    /// <summary>
    /// These names are handed to the ApplicationDataFolder base constructor, so changing them
    /// changes which data folder is used.
    /// </summary>
    public static class MailServerDataFolderNames
    {
        public static readonly string ManufacturerName = "Contoso Maritime";
        public static readonly string ProductName = "SolnoRix";
        public static readonly string ApplicationName = "MailServer";
    }
}
