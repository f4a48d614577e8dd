using System.IO;
using Xceed.Zip;

namespace SolnoRix.Zip {
	/// <summary>
	/// A utility for zipping and unzipping files.
	/// </summary>
	public static class ZipFile {
		private const string XceedLicenseKey = "YOUR-XCEED-LICENSE-KEY";

		/// <summary>
		/// Static Constructor.
		/// </summary>
		static ZipFile() {
			// Licensing happens before any QuickZip call because the static constructor runs
			// before the first member access.
			Xceed.FileSystem.Licenser.LicenseKey = XceedLicenseKey;
			Xceed.Zip.Licenser.LicenseKey = XceedLicenseKey;
		}

		/// <summary>
		/// Tests whether a Zip file is valid and readable.
		/// </summary>
		/// <param name="zipFile">The Zip file to test.</param>
		/// <returns>True if the zip file is valid; else false.</returns>
		public static bool IsZipFileReadable(FileInfo zipFile) {
			try {
				// Any exception, including one from a null zipFile, is swallowed and reported as
				// false.
				return QuickZip.GetZipContents(zipFile.FullName) != null;
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// Zips the given file into a Zip File
		/// </summary>
		/// <param name="file">The file to zip</param>
		/// <param name="outputFolder">The folder to write the Zip File.</param>
		/// <param name="zipFileName">The name to use for the Zip File.</param>
		/// <returns>The created Zip File.</returns>
		/// <exception cref="System.ArgumentNullException">Thrown when the File to compress is not supplied.</exception>
		/// <exception cref="System.ArgumentException">Thrown when the file or outputFolder are null, empty or not found.</exception>
		public static FileInfo Zip(FileInfo file, string outputFolder, string zipFileName) {
			if (file == null) {
				throw new System.ArgumentNullException("file");
			}
			if (string.IsNullOrEmpty(outputFolder)) {
				throw new System.ArgumentException("outputFolder must be set");
			}
			if (string.IsNullOrEmpty(zipFileName)) {
				throw new System.ArgumentException("zipFileName must be set");
			}
			if (!System.IO.Directory.Exists(outputFolder)) {
				throw new System.ArgumentException("Output directory does not exist", "outputFolder");
			}
			file.Refresh();
			if (!file.Exists) {
				throw new System.ArgumentException("File does not exist", "file");
			}

			// The name is used as given, with no extension added, so the caller decides whether it
			// ends in ".zip".
			FileInfo zipFile = new FileInfo(Path.Combine(outputFolder, zipFileName));

			// Unlike ZipEmailFileUtility, the two extra flags here are true; this archive is
			// written differently from the email one.
			QuickZip.Zip(zipFile.FullName, true, true, true, file.FullName);
			zipFile.Refresh();
			return zipFile;
		}

		/// <summary>
		/// Unzips the supplied ZipFile and writes the extracted files to the output folder.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">Thrown when the parameters are incorrectly set.</exception>
		/// <exception cref="System.ArgumentException">Thrown when either the output folder or zip file are not present.</exception>
		public static void UnzipFiles(FileInfo zipFile, string outputFolder) {
			if (zipFile == null) {
				throw new System.ArgumentNullException("zipFile");
			}
			if (string.IsNullOrEmpty(outputFolder)) {
				throw new System.ArgumentException("outputFolder must be set");
			}
			if (!System.IO.Directory.Exists(outputFolder)) {
				throw new System.ArgumentException("Output directory does not exist", "outputFolder");
			}
			zipFile.Refresh();
			if (!zipFile.Exists) {
				throw new System.ArgumentException("Zip file does not exist", "zipFile");
			}

			// The "*" spec extracts every entry, overwriting files already in the output folder.
			QuickZip.Unzip(zipFile.FullName, outputFolder, true, true, true, "*");
		}
	}
}
