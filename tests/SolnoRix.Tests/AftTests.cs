/*
 * Tests of automatic file transfer and of two settings files. Outgoing rules are run with
 * AftOutgoing against a temporary folder and the mail store of a fresh address; the outbox, the
 * folder and its Backup subfolder are checked after each run. Incoming rules are given .eml files
 * built by MailWithAttachment through AftIncoming, and the saved attachment is read back. The
 * settings tests load a copy of a shipped template, change it, save it and load it again from the
 * same file.
 */
using System;
using System.IO;
using System.Linq;
using SolnoRix.Client.AutoFileTransfer;
using SolnoRix.Client.AutoFileTransfer.Configuration;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Client.Satellite;
using SolnoRix.Configuration;
using SolnoRix.Email;
using Xunit;

namespace SolnoRix.Tests
{
    public class AftTests
    {
        /// <summary>
        /// A new GUID in the address gives each caller a mail store of its own below the mail
        /// server's store folder. The caller must delete it with DeleteUserMailStore.
        /// </summary>
        private static IMailStore NewStore(out string address)
        {
            address = $"aft-{Guid.NewGuid():N}@ship.example";
            return new MailStore(address, new MailServerDataFolder().MailStoreDirectory);
        }

        /// <summary>
        /// Every rule picks *.csv files and mails them from the given sender to one shore address,
        /// with the body starting "Files:". Batch and archive are the switches the test varies.
        /// </summary>
        private static OutgoingFile Rule(string folder, string from, bool batch, bool archive)
        {
            return new OutgoingFile { name = "out", folder = folder, pattern = "*.csv", batch = batch, archive = archive, from = from, to = "office@shore.example", subject = "Noon report", message = "Files:", enabled = true };
        }

        [Fact]
        public void OutgoingRuleMailsMatchingFilesThenArchivesOrDeletes()
        {
            string sender;
            var store = NewStore(out sender);
            try
            {
                var folder = TestUtil.NewTempFolder();
                File.WriteAllText(Path.Combine(folder.FullName, "a.csv"), "1");
                File.WriteAllText(Path.Combine(folder.FullName, "b.csv"), "2");
                File.WriteAllText(Path.Combine(folder.FullName, "keep.txt"), "3");

                // Batch with archive: the two csv files go out in one mail whose body names them,
                // and both are moved to a Backup subfolder. keep.txt does not match *.csv, so it
                // stays.
                new AftOutgoing(Rule(folder.FullName, sender, true, true)).CheckForFiles();
                var mail = Assert.Single(store.OutboxEmails);
                var parsed = EmailParser.ParseEmailFile(mail);
                Assert.Equal(sender, parsed.XSender);
                Assert.Equal(new[] { "office@shore.example" }, parsed.XReceivers);
                Assert.Equal("Noon report", parsed.Subject);
                Assert.Contains("a.csv", parsed.Body);
                Assert.Equal(new[] { "a.csv", "b.csv" }, Directory.GetFiles(Path.Combine(folder.FullName, "Backup")).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(new[] { "keep.txt" }, folder.GetFiles().Select(f => f.Name));

                File.WriteAllText(Path.Combine(folder.FullName, "c.csv"), "4");
                File.WriteAllText(Path.Combine(folder.FullName, "d.csv"), "5");
                // Without batch or archive, c.csv and d.csv each give a mail of their own, making
                // 1 + 2 = 3 in the outbox. The files are deleted rather than backed up, so Backup
                // still holds 2.
                new AftOutgoing(Rule(folder.FullName, sender, false, false)).CheckForFiles();
                Assert.Equal(3, store.OutboxEmailCount);
                Assert.Equal(new[] { "keep.txt" }, folder.GetFiles().Select(f => f.Name));
                Assert.Equal(2, Directory.GetFiles(Path.Combine(folder.FullName, "Backup")).Length);

                // A rule whose folder does not exist must send nothing and must not throw.
                new AftOutgoing(Rule(Path.Combine(folder.FullName, "missing"), sender, true, true)).CheckForFiles();
                Assert.Equal(3, store.OutboxEmailCount);
            }
            finally
            {
                // Runs even when an assert fails, so the store of the random address does not stay
                // behind.
                store.DeleteUserMailStore();
            }
        }

        private static FileInfo MailWithAttachment(DirectoryInfo dir, string from, string subject, string content)
        {
            // Each attachment goes in a new GUID subfolder, so every mail can carry a file named
            // data.bin with different content.
            var attachment = new FileInfo(Path.Combine(dir.CreateSubdirectory(Guid.NewGuid().ToString("N")).FullName, "data.bin"));
            File.WriteAllText(attachment.FullName, content);
            var email = new MultiPartEmail { XSender = from, From = from, To = "ship@ship.example", Subject = subject, Body = "see file" };
            email.AddAttachment(attachment);
            var eml = new FileInfo(Path.Combine(dir.FullName, EmailFileName.GetNewUniqueEmailFileName()));
            using (var reader = email.GetEmailStream())
            {
                // The message text is written as Latin1, one byte per character, into a file named
                // by EmailFileName.
                File.WriteAllText(eml.FullName, reader.ReadToEnd(), Utility.TextEncodingUtility.Latin1);
            }
            return eml;
        }

        [Fact]
        public void IncomingRuleSavesMatchingAttachmentsAndKeepsOldCopies()
        {
            var dir = TestUtil.NewTempFolder();
            var output = dir.CreateSubdirectory("received");
            var rule = new IncomingFile { name = "in", from = "SHORE.example", subject = "weather*", folder = output.FullName, overwrite = false, enabled = true };
            var target = Path.Combine(output.FullName, "data.bin");

            new AftIncoming(rule).CheckEmailForIncomingFiles(MailWithAttachment(dir, "ops@shore.example", "Weather today", "v1"));
            Assert.Equal("v1", File.ReadAllText(target));

            // With overwrite off, the second mail's file takes the name data.bin, and the earlier
            // v1 is kept under a name ending in .data.bin.
            new AftIncoming(rule).CheckEmailForIncomingFiles(MailWithAttachment(dir, "ops@shore.example", "weather tomorrow", "v2"));
            Assert.Equal("v2", File.ReadAllText(target));
            Assert.Equal("v1", File.ReadAllText(Assert.Single(output.GetFiles("*.data.bin")).FullName));

            // First a wrong sender, then a wrong subject: neither mail may change data.bin.
            new AftIncoming(rule).CheckEmailForIncomingFiles(MailWithAttachment(dir, "someone@else.example", "weather", "other"));
            new AftIncoming(rule).CheckEmailForIncomingFiles(MailWithAttachment(dir, "ops@shore.example", "news", "other"));
            Assert.Equal("v2", File.ReadAllText(target));

            rule.overwrite = true;
            // With overwrite on, v3 replaces data.bin in place. The folder still holds two files:
            // data.bin and the v1 copy.
            new AftIncoming(rule).CheckEmailForIncomingFiles(MailWithAttachment(dir, "ops@shore.example", "weather", "v3"));
            Assert.Equal("v3", File.ReadAllText(target));
            Assert.Equal(2, output.GetFiles().Length);
        }

        [Fact]
        public void AftSettingsReadTheTemplateAndSaveAnAddedRule()
        {
            // The shipped template starts with no incoming rules and with outgoing transfer off.
            var file = TestUtil.CopyShippedFile(AutoFileTransferSettings.InitialSettingsFileName);
            var settings = new AutoFileTransferSettings(file);
            Assert.Empty(settings.AftConfiguration.IncomingFileTransfer);
            Assert.False(settings.AftConfiguration.OutgoingFileTransfer.enabled);

            settings.AftConfiguration.IncomingFileTransfer.Add(new IncomingFile { name = "in", from = "ops", subject = "*", folder = "/tmp", overwrite = true, enabled = true });
            settings.AftConfiguration.OutgoingFileTransfer.OutgoingFiles.Add(Rule("/tmp/out", "a@ship.example", true, false));
            settings.AftConfiguration.OutgoingFileTransfer.enabled = true;
            settings.AftConfiguration.OutgoingFileTransfer.interval = 120;
            // Save writes to the copied file, and a new AutoFileTransferSettings reads it back, so
            // each asserted value has passed through the file.
            settings.Save();

            var reloaded = new AutoFileTransferSettings(file).AftConfiguration;
            var incoming = Assert.Single(reloaded.IncomingFileTransfer.Cast<IncomingFile>());
            Assert.Equal("ops", incoming.from);
            Assert.True(incoming.overwrite);
            var outgoing = Assert.Single(reloaded.OutgoingFileTransfer.OutgoingFiles.Cast<OutgoingFile>());
            Assert.Equal("/tmp/out", outgoing.folder);
            Assert.True(outgoing.batch);
            Assert.False(outgoing.archive);
            Assert.True(reloaded.OutgoingFileTransfer.enabled);
            Assert.Equal(120, reloaded.OutgoingFileTransfer.interval);
        }

        [Fact]
        public void MailServerSettingsReadTheShippedTemplate()
        {
            var file = TestUtil.CopyShippedFile(MailServerSettings.InitialSettingsFileName);
            var settings = new MailServerSettings(new ConfigurationReaderWriter(file));

            // The template carries an empty installation GUID, POP3 on 110, SMTP on 25 and a
            // direct connection. The edited port and terminal type must survive Save and a fresh
            // read.
            Assert.Equal(Guid.Empty, settings.InstallationIdentifier.Guid);
            Assert.Equal(110, settings.LocalPop3Port);
            Assert.Equal(25, settings.LocalSmtpPort);
            Assert.Equal(TerminalType.DirectConnection, settings.SatelliteConfiguration.SatelliteTerminalType);

            settings.LocalPop3Port = 1110;
            settings.SatelliteConfiguration.SatelliteTerminalType = TerminalType.InmarsatFleetBroadBand;
            settings.Save();
            var reloaded = new MailServerSettings(new ConfigurationReaderWriter(file));
            Assert.Equal(1110, reloaded.LocalPop3Port);
            Assert.Equal(TerminalType.InmarsatFleetBroadBand, reloaded.SatelliteConfiguration.SatelliteTerminalType);
        }
    }
}
