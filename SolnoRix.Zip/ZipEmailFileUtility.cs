using System;
using System.IO;
using Xceed.Zip;

namespace SolnoRix.Zip {
	/// <summary>
	/// A utility for zipping and unzipping email files.
	/// </summary>
	public static class ZipEmailFileUtility {
		private const string XceedLicenseKey = "YOUR-XCEED-LICENSE-KEY";

		private static readonly string EmailFileExtension;
		private static readonly string EmailFileSpec;
		private static readonly string CompressedEmailFileExtension;
		
		/// <summary>
		/// Static Constructor
		/// </summary>
		static ZipEmailFileUtility() {
			EmailFileExtension = ".eml";
			EmailFileSpec = "*" + EmailFileExtension;

			CompressedEmailFileExtension = ".zip";

			// Both licensers must be set before the first QuickZip call; the static constructor
			// guarantees this before any method of this class runs.
			Xceed.FileSystem.Licenser.LicenseKey = XceedLicenseKey;
			Xceed.Zip.Licenser.LicenseKey = XceedLicenseKey;
		}

		/// <summary>
		/// Tests whether the file is a valid Zip file that can be read.
		/// </summary>
		/// <param name="zipFile">The zip file to test.</param>
		/// <returns>True if the zip file is valid; else false.</returns>
		public static bool IsZipFileReadable(FileInfo zipFile) {
			try {
				// Only .eml entries are listed, but any exception from opening or parsing the
				// archive counts as unreadable; an archive with no .eml entries still returns
				// true.
				QuickZip.GetZipContents(zipFile.FullName, EmailFileSpec);
				return true;
			}
			catch(Exception ex) {
				Console.WriteLine(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Zips the email file.
		/// </summary>
		/// <param name="emailFile">The email file to zip.</param>
		/// <param name="outputDirectory">The directory to write the compressed email file.</param>
		/// <returns>The zipped file.</returns>
		/// <exception cref="ArgumentException">Thrown when the email file or output directory are not found.</exception>
		public static FileInfo ZipEmailFile(FileInfo emailFile, string outputDirectory) {
			if (emailFile == null) {
				throw new ArgumentNullException("emailFile");
			}
			if (string.IsNullOrEmpty(outputDirectory)) {
				throw new ArgumentException("outputDirectory must be set");
			}
			if (!Directory.Exists(outputDirectory)) {
				throw new ArgumentException("Output directory does not exist", "outputDirectory");
			}
			// Refresh drops cached file state so the existence check reflects the disk now, not
			// when the FileInfo was created.
			emailFile.Refresh();
			if (!emailFile.Exists) {
				throw new ArgumentException("Email file does not exist", "emailFile");
			}
			
			FileInfo zipFile = new FileInfo(
				Path.Combine(
					outputDirectory,
					Path.ChangeExtension(emailFile.Name, CompressedEmailFileExtension)));
			
			QuickZip.Zip(zipFile.FullName, true, false, false, emailFile.FullName);
			// Refresh so the returned FileInfo reports the archive just written, rather than the
			// state cached before it existed.
			zipFile.Refresh();
			return zipFile;
		}

		/// <summary>
		/// Unzips the .eml file from the supplied Zip file
		/// </summary>
		/// <param name="zipFile">The Zip File to read</param>
		/// <param name="outputDirectory">The directory to write the extracted .eml file.</param>
		/// <returns>The extracted email file.</returns>
		/// <exception cref="ArgumentException">Thrown when the zip file or output directory are not found.</exception>
		/// <exception cref="Exception">Thrown when the email file is not found in the Zip file.</exception>
		public static FileInfo UnzipEmailFile(FileInfo zipFile, string outputDirectory) {
			if (zipFile == null) {
				throw new ArgumentNullException("zipFile");
			}
			if (string.IsNullOrEmpty(outputDirectory)) {
				throw new ArgumentException("outputDirectory must be set");
			}
			if (!Directory.Exists(outputDirectory)) {
				throw new ArgumentException("Output directory does not exist", "outputDirectory");
			}
			zipFile.Refresh();
			if (!zipFile.Exists) {
				throw new ArgumentException("Zip file does not exist", "zipFile");
			}

			// Assume the .eml file has same base name as the zip file.
			string emlFileName = Path.ChangeExtension(zipFile.Name, EmailFileExtension);

			// query the zipfile for the file names and locate the .eml file
			QuickZipItem[] zipItems = QuickZip.GetZipContents(zipFile.FullName, EmailFileSpec);
			bool emailFileFound = false;
			foreach (
				QuickZipItem zipItem
				in zipItems) {
				// Names are compared case-insensitively, so an entry "MAIL.EML" matches the
				// expected "mail.eml"; the loop keeps scanning after a match.
				if (zipItem.Name.ToLowerInvariant() == emlFileName.ToLowerInvariant()) {
					emailFileFound = true;
				}
			}

			if (emailFileFound) {
				// Every .eml entry is extracted, not only the one matched above, and existing
				// files in the output folder are replaced.
				QuickZip.Unzip(zipFile.FullName, outputDirectory, true, false, false, EmailFileSpec);
				FileInfo expandedFile = new FileInfo(Path.Combine(outputDirectory, emlFileName));
				expandedFile.Refresh();
				// The check after extraction covers an entry that matched by case but was written
				// to disk under a differently cased name on a case-sensitive file system.
				if (expandedFile.Exists) {
					return expandedFile;
				}
				else {
					throw new Exception("Extracted email file: " + expandedFile.Name + " not found.");
				}
			}
			else {
				throw new Exception("Email file: " + emlFileName + " is not part of the Zip File.");
			}
		}
	}
}
