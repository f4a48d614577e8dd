// Stand-in for Dart.Mail's Attachment: a named file, read from a path or decoded from a message.
using System.IO;

namespace Dart.Mail
{
    public class Attachment
    {
        private readonly bool _decoded;

        /// <summary>
        /// The folder that attachments decoded from a parsed message are written to.
        /// </summary>
        public static string Directory { get; set; }

        public Attachment(string path)
            : this(Path.GetFileName(path), new FileInfo(path), false)
        {
        }

        internal Attachment(string fileName, FileInfo content, bool decoded)
        {
            FileName = fileName;
            Content = content;
            _decoded = decoded;
        }

        public string FileName { get; private set; }

        public FileInfo Content { get; private set; }

        internal void DeleteDecodedContent()
        {
            if (_decoded && Content.Exists)
            {
                Content.Delete();
            }
        }
    }
}
