// Stand-in for the component's QuickZip (not served by any registry): zips, unzips and lists
// files through System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Xceed.Zip
{
    public class QuickZipItem
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public long Size { get; set; }
    }

    public static class QuickZip
    {
        /// <summary>
        /// Adds the files each spec names (a path whose file part may hold * and ?) to the archive,
        /// entered by name, or by their path below the spec's folder when paths are kept.
        /// </summary>
        public static void Zip(string zipFileName, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToZip)
        {
            if (replaceExistingFiles && File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }
            using (var archive = ZipFile.Open(zipFileName, ZipArchiveMode.Update))
            {
                foreach (var spec in filesToZip)
                {
                    var folder = Path.GetDirectoryName(Path.GetFullPath(spec));
                    var files = Directory.GetFiles(folder, Path.GetFileName(spec), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                    foreach (var file in files)
                    {
                        var entryName = preservePaths ? file.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/') : Path.GetFileName(file);
                        archive.GetEntry(entryName)?.Delete();
                        archive.CreateEntryFromFile(file, entryName);
                    }
                }
            }
        }

        public static void Unzip(string zipFileName, string destinationFolder, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToUnzip)
        {
            using (var archive = ZipFile.OpenRead(zipFileName))
            {
                foreach (var entry in Matching(archive, recursive, filesToUnzip))
                {
                    var target = Path.Combine(destinationFolder, preservePaths ? entry.FullName : entry.Name);
                    if (File.Exists(target) && !replaceExistingFiles)
                    {
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }

        /// <summary>
        /// Lists the file entries whose names match any spec (all when none is given); an unreadable
        /// archive throws.
        /// </summary>
        public static QuickZipItem[] GetZipContents(string zipFileName, params string[] filesToList)
        {
            using (var archive = ZipFile.OpenRead(zipFileName))
            {
                return Matching(archive, true, filesToList)
                    .Select(e => new QuickZipItem { Name = e.Name, FullName = e.FullName, Size = e.Length })
                    .ToArray();
            }
        }

        private static IEnumerable<ZipArchiveEntry> Matching(ZipArchive archive, bool recursive, string[] specs)
        {
            var patterns = (specs == null || specs.Length == 0 ? new[] { "*" } : specs)
                .Select(s => new Regex("^" + Regex.Escape(s).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase))
                .ToList();
            return archive.Entries.Where(e => e.Name.Length > 0
                                              && (recursive || !e.FullName.Contains("/"))
                                              && patterns.Any(p => p.IsMatch(e.Name)));
        }
    }
}
