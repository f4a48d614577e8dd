/*
 * Stores user accounts as one XML-serialized list in a single file. Every operation reads the
 * whole file. Writes load the list, change it and rewrite the file completely inside one static
 * lock, so two writes in this process cannot interleave. Lookups go through ListUserAccounts,
 * which holds the lock only while loading. The search runs on the returned copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SolnoRix.Client.MailServer.Data
{
    /// <summary>
    /// The user accounts, kept as a list of UserAccount in one XML file; a missing file is an
    /// empty database. User names and email addresses are matched without regard to case.
    /// </summary>
    public class XmlUserDatabase : IUserDatabase
    {
        /// <summary>
        /// Static, so it is shared by every instance, even ones pointing at different files.
        /// </summary>
        private static readonly object FileLock = new object();
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<UserAccount>));
        private readonly string _fileName;

        public XmlUserDatabase(string fileName)
        {
            _fileName = fileName;
        }

        public void DeleteUser(string userName)
        {
            lock (FileLock)
            {
                var users = Load();
                // Removes every case-insensitive match. When there is none, the file is still
                // rewritten with the same users.
                users.RemoveAll(u => SameText(u.Username, userName));
                Save(users);
            }
        }

        public UserAccount GetUser(string userName)
        {
            // Returns the first match, or null when there is none.
            return ListUserAccounts().FirstOrDefault(u => SameText(u.Username, userName));
        }

        public UserAccount GetUserByEmailAddress(string emailAddress)
        {
            return ListUserAccounts().FirstOrDefault(u => SameText(u.EmailAddress, emailAddress));
        }

        public void SaveUser(UserAccount userAccount)
        {
            lock (FileLock)
            {
                var users = Load();
                // Replaces by name regardless of case and appends the new entry at the end. For
                // example, saving "Alice" when "alice" is stored leaves only "Alice", now last in
                // the list.
                users.RemoveAll(u => SameText(u.Username, userAccount.Username));
                users.Add(userAccount);
                Save(users);
            }
        }

        public IList<UserAccount> ListUserAccounts()
        {
            lock (FileLock)
            {
                return Load();
            }
        }

        public bool IsValidEmailAddress(string emailAddress)
        {
            return GetUserByEmailAddress(emailAddress) != null;
        }

        public bool IsValidUserName(string userName)
        {
            return GetUser(userName) != null;
        }

        public bool IsValidUser(string userName, string password, out string emailAddress)
        {
            var user = GetUser(userName);
            // The password comparison is exact and case-sensitive. An unknown user, a wrong
            // password, or a user whose email address is null all give null and false.
            emailAddress = user != null && user.Password == password ? user.EmailAddress : null;
            return emailAddress != null;
        }

        private List<UserAccount> Load()
        {
            // A missing file reads as an empty list; the first Save creates the file.
            if (!File.Exists(_fileName))
            {
                return new List<UserAccount>();
            }
            using (var stream = File.OpenRead(_fileName))
            {
                return (List<UserAccount>)Serializer.Deserialize(stream);
            }
        }

        private void Save(List<UserAccount> users)
        {
            // File.Create truncates an existing file before the list is written.
            using (var stream = File.Create(_fileName))
            {
                Serializer.Serialize(stream, users);
            }
        }

        private static bool SameText(string a, string b)
        {
            // Ordinal and case-insensitive; two nulls count as equal, and null never equals a
            // non-null string.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
