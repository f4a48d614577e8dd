// Stand-in for the shore email transfer server: one instance per session, over the data folder
// that Program describes. The pre-pay check is billing, so every upload answers
// InsufficientCredit unless a test has called GiveCredit for that user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using SolnoRix.Email;
using SolnoRix.EmailTransfer.Interface;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Zip;

namespace EmailTransferServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class EmailTransferService : IEmailTransferService
    {
        private const int ChunkSize = 8192;
        private static readonly HashSet<string> UsersWithCredit = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> HighPriority = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly object Sync = new object();

        private readonly HashSet<string> _offered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private DirectoryInfo _installation;
        private string _download;
        private string _upload;

        public static string DataFolder { get; set; }
        public static long MaxUploadBytes { get; set; }

        /// <summary>
        /// Only a test's own call gives credit; nothing in the program or its data does.
        /// </summary>
        public static void GiveCredit(string userEmailAddress)
        {
            lock (Sync) UsersWithCredit.Add(userEmailAddress);
        }

        public bool Authenticate(Guid installationId, string clientVersion, string machineName, string clrVersion, string osVersion)
        {
            Console.WriteLine("Authenticate {0} (client {1} on {2}, CLR {3}, {4})", installationId, clientVersion, machineName, clrVersion, osVersion);
            var folder = new DirectoryInfo(Path.Combine(DataFolder, installationId.ToString()));
            _installation = folder.Exists ? folder : null;
            return _installation != null;
        }

        public void Close()
        {
            Console.WriteLine("Close");
        }

        public IList<UserDTO> ListUsers()
        {
            using (var stream = File.OpenRead(Path.Combine(Installation.FullName, "users.xml")))
            {
                return (List<UserDTO>)new XmlSerializer(typeof(List<UserDTO>)).Deserialize(stream);
            }
        }

        public IList<InboundQueueEmailDTO> ListInboundEmails()
        {
            return QueuedEmails().Select(eml =>
            {
                var email = EmailParser.ParseEmailFile(eml);
                var zip = ZipFor(eml);
                return new InboundQueueEmailDTO
                {
                    From = email.From,
                    To = email.To,
                    Subject = email.Subject,
                    Date = email.Date,
                    HighPriority = IsHighPriority(zip.Name),
                    File = new EmailFileDTO { UserEmailAddress = eml.Directory.Name, FileName = zip.Name, FileSize = zip.Length }
                };
            }).ToList();
        }

        public void IncomingEmailIsHighPriority(string fileName)
        {
            lock (Sync) HighPriority.Add(fileName);
        }

        public void IncomingEmailIsNormalPriority(string fileName)
        {
            lock (Sync) HighPriority.Remove(fileName);
        }

        public void IncomingEmailIsUnwanted(string fileName)
        {
            foreach (var eml in QueuedEmails().Where(e => ZipName(e) == fileName))
            {
                Console.WriteLine("Dropping unwanted {0}", eml.FullName);
                RemoveFromQueue(eml);
            }
        }

        /// <summary>
        /// High priority mail first; each mail is offered once a session.
        /// </summary>
        public EmailFileDTO GetNextEmailDetails()
        {
            var next = QueuedEmails()
                .Where(e => !_offered.Contains(e.FullName))
                .OrderByDescending(e => IsHighPriority(ZipName(e)))
                .FirstOrDefault();
            if (next == null)
            {
                return null;
            }
            _offered.Add(next.FullName);
            var zip = ZipFor(next);
            return new EmailFileDTO { UserEmailAddress = next.Directory.Name, FileName = zip.Name, FileSize = zip.Length };
        }

        public void InitialiseGetEmail(EmailFileDTO email)
        {
            _download = Path.Combine(Installation.FullName, "zipped", email.UserEmailAddress, email.FileName);
        }

        public byte[] GetEmailData(long startbyte)
        {
            using (var stream = File.OpenRead(_download))
            {
                if (startbyte >= stream.Length)
                {
                    return null;
                }
                stream.Seek(startbyte, SeekOrigin.Begin);
                var data = new byte[Math.Min(ChunkSize, stream.Length - startbyte)];
                stream.Read(data, 0, data.Length);
                return data;
            }
        }

        public void AcknowledgeGetEmail(EmailFileDTO email)
        {
            var eml = new FileInfo(Path.Combine(Installation.FullName, "queue", email.UserEmailAddress, Path.GetFileNameWithoutExtension(email.FileName) + ".eml"));
            Console.WriteLine("Delivered {0}", eml.FullName);
            RemoveFromQueue(eml);
        }

        public InitialiseStoreEmailReturn InitialiseStoreEmail(EmailFileDTO email, out long startbyte)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Installation.FullName, "received", email.UserEmailAddress));
            _upload = Path.Combine(folder.FullName, email.FileName);
            startbyte = File.Exists(_upload) ? new FileInfo(_upload).Length : 0;
            if (email.FileSize > MaxUploadBytes)
            {
                return InitialiseStoreEmailReturn.TooLarge;
            }
            lock (Sync)
            {
                return UsersWithCredit.Contains(email.UserEmailAddress) ? InitialiseStoreEmailReturn.OK : InitialiseStoreEmailReturn.InsufficientCredit;
            }
        }

        public long StoreEmailData(byte[] data)
        {
            using (var stream = new FileStream(_upload, FileMode.Append, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
                return stream.Length;
            }
        }

        private DirectoryInfo Installation
        {
            get
            {
                if (_installation == null)
                {
                    throw new FaultException("Not authenticated");
                }
                return _installation;
            }
        }

        private IEnumerable<FileInfo> QueuedEmails()
        {
            var queue = new DirectoryInfo(Path.Combine(Installation.FullName, "queue"));
            return queue.Exists ? queue.GetFiles("*.eml", SearchOption.AllDirectories).OrderBy(f => f.Name) : Enumerable.Empty<FileInfo>();
        }

        private static string ZipName(FileInfo eml)
        {
            return Path.GetFileNameWithoutExtension(eml.Name) + ".zip";
        }

        private static bool IsHighPriority(string zipName)
        {
            lock (Sync) return HighPriority.Contains(zipName);
        }

        private FileInfo ZipFor(FileInfo eml)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Installation.FullName, "zipped", eml.Directory.Name));
            var zip = new FileInfo(Path.Combine(folder.FullName, ZipName(eml)));
            return zip.Exists ? zip : ZipEmailFileUtility.ZipEmailFile(eml, folder.FullName);
        }

        private void RemoveFromQueue(FileInfo eml)
        {
            var zip = new FileInfo(Path.Combine(Installation.FullName, "zipped", eml.Directory.Name, ZipName(eml)));
            if (zip.Exists) zip.Delete();
            if (eml.Exists) eml.Delete();
        }
    }
}
