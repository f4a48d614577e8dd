/*
 * Exercises the XML user database, a user's mail store and the mail server database helper
 * directly on new temp folders, with no server running. The user database test saves, reloads
 * through new instances and checks case-insensitive lookups, password checks and deletion; the
 * mail store test walks one store from storing through numbering, moving, pruning old sent items
 * and deleting the user's folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using Xunit;

namespace SolnoRix.Tests
{
    public class StorageTests
    {
        [Fact]
        public void UserDatabaseKeepsAccountsAcrossReload()
        {
            var file = Path.Combine(TestUtil.NewTempFolder().FullName, "UserAccountDb.xml");
            // The file does not exist yet; a database over a missing file is expected to list no
            // accounts.
            Assert.Empty(new XmlUserDatabase(file).ListUserAccounts());

            var db = new XmlUserDatabase(file);
            db.SaveUser(new UserAccount("alice", "s3cret!", "alice@ship.example", true, 5m));
            db.SaveUser(new UserAccount("bob", "pw", "bob@ship.example", false, 0m));
            // An upper-case user name with the same address replaces the earlier account rather
            // than adding one: two accounts remain after reload and only the new password is
            // accepted.
            db.SaveUser(new UserAccount("BOB", "newpw", "bob@ship.example", false, 2m));
            // The password must not appear in plain text in the saved file.
            Assert.DoesNotContain("s3cret!", File.ReadAllText(file));

            var reloaded = new XmlUserDatabase(file);
            Assert.Equal(2, reloaded.ListUserAccounts().Count);
            Assert.Equal("alice@ship.example", reloaded.GetUser("Alice").EmailAddress);
            // Encrypted with the pass phrase from the program's settings (the tests' App.config).
            Assert.Equal("s3cret!", StringCipher.Decrypt(reloaded.GetUser("alice").EncryptedPassword, "tests-pass-phrase"));
            // Lookups by address also ignore case.
            Assert.Equal("alice", reloaded.GetUserByEmailAddress("ALICE@ship.example").Username);
            Assert.Null(reloaded.GetUser("nobody"));
            Assert.True(reloaded.IsValidEmailAddress("bob@ship.example"));
            Assert.False(reloaded.IsValidUserName("carol"));

            string email;
            // A correct password returns true and sets the account's address in the out parameter.
            Assert.True(reloaded.IsValidUser("bob", "newpw", out email));
            Assert.Equal("bob@ship.example", email);
            Assert.False(reloaded.IsValidUser("bob", "pw", out email));
            Assert.False(reloaded.IsValidUser("carol", "pw", out email));

            reloaded.DeleteUser("bob");
            // A new instance over the same file shows that the deletion was saved.
            Assert.Equal(new[] { "alice" }, new XmlUserDatabase(file).ListUserAccounts().Select(u => u.Username));
        }

        /// <summary>
        /// Wraps ASCII text as the StreamReader that the store methods take.
        /// </summary>
        private static StreamReader Mail(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void MailStoreStoresNumbersMovesPrunesAndDeletes()
        {
            var root = TestUtil.NewTempFolder();
            var store = new MailStoreFactory(root).GetUserMailStore("alice@ship.example");
            store.StoreInboundEmail(Mail("Subject: one\r\n\r\n1"));
            store.StoreInboundEmail(Mail("Subject: two\r\n\r\n2"));
            var outbound = store.StoreOutboundEmail(Mail("Subject: out\r\n\r\n3"));
            Assert.Equal(2, store.InboxEmailCount);
            Assert.Equal(1, store.OutboxEmailCount);

            var drop = store.MailDrop;
            // Inbox messages are numbered from 1 in the order they were stored.
            Assert.Equal(new[] { 1, 2 }, drop.Keys.OrderBy(k => k));
            drop[1].Deleted = true;
            // Marking Deleted takes effect on Update; the inbox count then drops from 2 to 1.
            drop[1].Update();
            Assert.Equal(1, store.InboxEmailCount);

            // A file with the outbound mail's name already in sent items; the move must replace
            // it, as the content check after the move shows.
            var sameName = new FileInfo(Path.Combine(store.MailStoreFolders.SentItems.FullName, Path.GetFileName(outbound)));
            File.WriteAllText(sameName.FullName, "older copy");
            var sent = store.MoveEmailToSentItems(new FileInfo(outbound));
            Assert.Equal("Subject: out\r\n\r\n3", File.ReadAllText(sent.FullName));
            Assert.Equal(0, store.OutboxEmailCount);

            var old = new FileInfo(Path.Combine(store.MailStoreFolders.SentItems.FullName, "old.eml"));
            File.WriteAllText(old.FullName, "old");
            // 31 days puts the file past the 30-day age limit this test expects DeleteOldSentItems
            // to use.
            old.CreationTime = DateTime.Now.AddDays(-31);
            // A new FileInfo re-reads the time from disk, because the old instance can hold its
            // earlier cached value.
            if (new FileInfo(old.FullName).CreationTime > DateTime.Now.AddDays(-30))
            {
                // No creation time on this file system: Mono reports the last write time.
                old.LastWriteTime = DateTime.Now.AddDays(-31);
            }
            store.DeleteOldSentItems();
            // Only the aged file is pruned; the mail moved just now stays.
            Assert.Equal(new[] { sent.Name }, store.SentItemsEmails.Select(f => f.Name));

            store.DeleteUserMailStore();
            Assert.False(Directory.Exists(store.MailStoreFolders.UserMailDirectory.FullName));
        }

        [Fact]
        public void DbHelperCreatesItsFileFromTheTemplate()
        {
            var folder = TestUtil.NewTempFolder();
            var template = new FileInfo(Path.Combine(folder.FullName, "blank.db3"));
            // Any content works here; the check is a byte-for-byte copy of the template.
            File.WriteAllBytes(template.FullName, new byte[] { 1, 2, 3 });
            var helper = new MailServerDbHelper(folder);
            helper.CreateDatabaseFile(template);

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(helper.MailServerDatabaseFile.FullName));
            // The connection string is "Data Source=" followed by the full path of the database
            // file in the folder given to the helper.
            Assert.Equal("Data Source=" + Path.Combine(folder.FullName, helper.MailServerDatabaseFileName), helper.MailServerDatabaseConnectionString);
        }
    }
}
