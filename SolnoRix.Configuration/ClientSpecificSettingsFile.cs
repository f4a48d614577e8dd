/*
 * Locates a working settings file inside an application data folder that already exists, and on
 * demand seeds it by copying a template file kept next to the executing assembly. The constructor
 * only validates its arguments and fixes the working path. Nothing touches the disk until Exists
 * or CreateWorkingCopy runs. CreateWorkingCopy never overwrites a working file that is already
 * there, so edits to it survive repeated calls.
 */
using System;
using System.IO;
using System.Reflection;

namespace SolnoRix.Configuration
{
    public class ClientSpecificSettingsFile
    {
        private readonly FileInfo _clientSpecificSettingsFileInfo;
        private readonly string _initialSettingsFileName;

        public ClientSpecificSettingsFile(string initialSettingsFileName, string workingSettingsFileName, DirectoryInfo applicationDataFolder)
        {
            if (initialSettingsFileName == null)
            {
                throw new ArgumentNullException("initialSettingsFileName");
            }
            if (workingSettingsFileName == null)
            {
                throw new ArgumentNullException("workingSettingsFileName");
            }
            if (applicationDataFolder == null)
            {
                throw new ArgumentNullException("applicationDataFolder");
            }

            // A DirectoryInfo caches Exists from its first query, so without this Refresh a folder
            // created after the object was built could be reported as missing.
            applicationDataFolder.Refresh();
            if (applicationDataFolder.Exists == false)
            {
                throw new ArgumentException("The application data folder does not exist: " + applicationDataFolder.FullName);
            }

            _initialSettingsFileName = initialSettingsFileName;
            _clientSpecificSettingsFileInfo = new FileInfo(Path.Combine(applicationDataFolder.FullName, workingSettingsFileName));
        }

        public bool Exists
        {
            get
            {
                _clientSpecificSettingsFileInfo.Refresh();
                return _clientSpecificSettingsFileInfo.Exists;
            }
        }

        public string FullName
        {
            get { return _clientSpecificSettingsFileInfo.FullName; }
        }

        public void CreateWorkingCopy()
        {
            var executingFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
            // The template is resolved against the directory of the assembly holding this code,
            // not the current working directory.
            var initialSettingsFile = new FileInfo(Path.Combine(executingFile.DirectoryName, _initialSettingsFileName));
            initialSettingsFile.Refresh();
            // The template must exist even when the working copy is already present, so a missing
            // template throws before the copy check.
            if (initialSettingsFile.Exists == false)
            {
                throw new FileNotFoundException("Could not find blank client specific settings file: " + _initialSettingsFileName);
            }

            _clientSpecificSettingsFileInfo.Refresh();
            if (_clientSpecificSettingsFileInfo.Exists == false)
            {
                initialSettingsFile.CopyTo(_clientSpecificSettingsFileInfo.FullName);
                _clientSpecificSettingsFileInfo.Refresh();
            }
        }
    }
}
