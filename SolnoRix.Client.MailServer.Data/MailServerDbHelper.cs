/*
 * Maps a data folder to one fixed SQLite database file inside it and can create that file by
 * copying a blank template. The constructor fixes the path once; the other members reuse it.
 */
using System.Data.SQLite;
using System.IO;

namespace SolnoRix.Client.MailServer.Data
{
    public class MailServerDbHelper
    {
        private const string MAIL_SERVER_DATABASE_FILE = "SolnoRix.MailServer.db3";
        private readonly FileInfo _databaseFileInfo;

        public MailServerDbHelper(DirectoryInfo dataFolder)
        {
            this._databaseFileInfo = new FileInfo(Path.Combine(dataFolder.FullName, MAIL_SERVER_DATABASE_FILE));
        }

        public void CreateDatabaseFile(FileInfo blankDatabase)
        {
            // With overwrite set, any existing database at that path is replaced, so its data is
            // lost.
            File.Copy(blankDatabase.FullName, this._databaseFileInfo.FullName, overwrite: true);
        }

        public string MailServerDatabaseFileName
        {
            get { return MAIL_SERVER_DATABASE_FILE; }
        }

        public FileInfo MailServerDatabaseFile
        {
            get { return this._databaseFileInfo; }
        }

        public string MailServerDatabaseConnectionString
        {
            // For a folder C:\Data this yields "Data Source=C:\Data\SolnoRix.MailServer.db3".
            get { return string.Format("Data Source={0}", this._databaseFileInfo.FullName); }
        }
    }
}
