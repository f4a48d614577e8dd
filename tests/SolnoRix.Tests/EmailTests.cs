/*
 * Checks mail parsing and zipping end to end on real files. Raw mail text is parsed from a stream,
 * or a MultiPartEmail is built, written to an .eml file, zipped and parsed back from the zip.
 * Zipped mail is also unzipped and compared byte for byte with its source. Each test writes into
 * its own temporary folder from TestUtil, so the tests share no files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Dart.Mail;
using SolnoRix.Email;
using SolnoRix.Zip;
using Xunit;

namespace SolnoRix.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// Sample mail with x-sender and x-receiver envelope lines ahead of the normal headers. It
        /// carries three Received headers, a plain-text part and one base64 attachment under
        /// boundary XX.
        /// </summary>
        private const string RawMail =
            "x-sender: alice@ship.example\r\n" +
            "x-receiver: bob@shore.example\r\n" +
            "x-receiver: carol@shore.example\r\n" +
            "Received: from a\r\nReceived: from b\r\nReceived: from c\r\n" +
            "From: Alice <alice@ship.example>\r\nTo: bob@shore.example, carol@shore.example\r\n" +
            "Subject: Report\r\nDate: Tue, 01 Dec 2026 10:00:00 +0000\r\nMessage-ID: <1@ship>\r\n" +
            "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"XX\"\r\n\r\n" +
            "--XX\r\nContent-Type: text/plain\r\n\r\nHello there\r\n" +
            "--XX\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"log.txt\"\r\n" +
            "Content-Transfer-Encoding: base64\r\n\r\nbG9nIGRhdGE=\r\n--XX--\r\n";

        /// <summary>
        /// The envelope lines give XSender and XReceivers in order, and the three Received headers
        /// give HopCount 3. Body is the text part without its trailing line break. Message-ID is
        /// compared after Trim, so white space around it is allowed, and Date is compared in UTC.
        /// </summary>
        [Fact]
        public void ParsedMailGivesEnvelopeHeadersAndHopCount()
        {
            var email = EmailParser.ParseEmail(new MemoryStream(Encoding.ASCII.GetBytes(RawMail)));

            Assert.Equal("alice@ship.example", email.XSender);
            Assert.Equal(new[] { "bob@shore.example", "carol@shore.example" }, email.XReceivers);
            Assert.Equal(3, email.HopCount);
            Assert.Equal("Report", email.Subject);
            Assert.Contains("alice@ship.example", email.From);
            Assert.Equal("Hello there", email.Body);
            Assert.Equal("<1@ship>", email.MessageId.Trim());
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), email.Date.ToUniversalTime());
        }

        /// <summary>
        /// With no x-sender line, XSender falls back to the bare address from From, with the
        /// display name dropped. No Received headers gives HopCount 0.
        /// </summary>
        [Fact]
        public void MailWithoutXSenderTakesTheFromAddress()
        {
            var raw = "From: Dave <dave@ship.example>\r\nSubject: x\r\n\r\nbody\r\n";
            var email = EmailParser.ParseEmail(new MemoryStream(Encoding.ASCII.GetBytes(raw)));
            Assert.Equal("dave@ship.example", email.XSender);
            Assert.Equal(0, email.HopCount);
        }

        /// <summary>
        /// A MultiPartEmail is written out, zipped and parsed back, and its envelope and text
        /// fields must come through unchanged. The .eml file is then opened with the mail library's
        /// MailMessage to check both attachments.
        /// </summary>
        [Fact]
        public void MultiPartEmailSurvivesZipAndParse()
        {
            var dir = TestUtil.NewTempFolder();
            var first = new FileInfo(Path.Combine(dir.FullName, "a.txt"));
            File.WriteAllText(first.FullName, "first attachment");
            var second = new FileInfo(Path.Combine(dir.FullName, "b.bin"));
            // The file holds all 256 byte values, so any change to binary content on the way
            // through shows up.
            File.WriteAllBytes(second.FullName, Enumerable.Range(0, 256).Select(i => (byte)i).ToArray());

            var email = new MultiPartEmail { XSender = "alice@ship.example", From = "alice@ship.example", To = "bob@shore.example", Subject = "Files", Body = "See attached" };
            email.XReceivers.Add("bob@shore.example");
            email.XReceivers.Add("carol@shore.example");
            email.AddAttachment(first);
            email.AddAttachment(second);
            var eml = new FileInfo(Path.Combine(dir.FullName, EmailFileName.GetNewUniqueEmailFileName()));
            using (var reader = email.GetEmailStream())
            {
                // Latin-1 maps each char from 0 to 255 to one byte of the same value, so the text
                // from GetEmailStream is saved with no byte of the encoded content changed.
                File.WriteAllText(eml.FullName, reader.ReadToEnd(), Utility.TextEncodingUtility.Latin1);
            }

            var zip = ZipEmailFileUtility.ZipEmailFile(eml, dir.CreateSubdirectory("out").FullName);
            var parsed = EmailParser.ParseZippedEmailFile(zip);

            Assert.Equal("alice@ship.example", parsed.XSender);
            Assert.Equal(new[] { "bob@shore.example", "carol@shore.example" }, parsed.XReceivers);
            Assert.Equal("Files", parsed.Subject);
            Assert.Equal("See attached", parsed.Body);
            using (var stream = eml.OpenRead())
            using (var message = new MailMessage(stream))
            {
                // Attachment names keep the order they were added in. Each attachment's Content is
                // a file whose text or bytes must equal its source.
                Assert.Equal(new[] { "a.txt", "b.bin" }, message.Attachments.Select(a => a.FileName));
                Assert.Equal("first attachment", File.ReadAllText(message.Attachments[0].Content.FullName));
                Assert.Equal(File.ReadAllBytes(second.FullName), File.ReadAllBytes(message.Attachments[1].Content.FullName));
            }
        }

        /// <summary>
        /// A zipped .eml must be readable as a zip and must unzip to exactly the original bytes.
        /// </summary>
        [Fact]
        public void ZippedEmailUnzipsToTheSameBytesAndNeedsItsEml()
        {
            var dir = TestUtil.NewTempFolder();
            var eml = new FileInfo(Path.Combine(dir.FullName, "mail.eml"));
            File.WriteAllText(eml.FullName, RawMail);
            var zip = ZipEmailFileUtility.ZipEmailFile(eml, dir.CreateSubdirectory("zip").FullName);
            Assert.True(ZipEmailFileUtility.IsZipFileReadable(zip));

            var unzipped = ZipEmailFileUtility.UnzipEmailFile(zip, dir.CreateSubdirectory("unzip").FullName);
            Assert.Equal(File.ReadAllBytes(eml.FullName), File.ReadAllBytes(unzipped.FullName));

            // A copy under a different name fails to unzip. xUnit's Assert.Throws needs the exact
            // type Exception, not a subclass.
            var renamed = zip.CopyTo(Path.Combine(dir.FullName, "other.zip"));
            Assert.Throws<Exception>(() => ZipEmailFileUtility.UnzipEmailFile(renamed, dir.FullName));
            // An upper-case extension still gives a .zip beside the mail, not the mail overwritten.
            var upper = new FileInfo(Path.Combine(dir.FullName, "MAIL.EML"));
            File.WriteAllText(upper.FullName, RawMail);
            Assert.Equal("MAIL.zip", ZipEmailFileUtility.ZipEmailFile(upper, dir.FullName).Name);
            Assert.Equal(RawMail, File.ReadAllText(upper.FullName));
            // A file with a .zip name but plain text content is reported unreadable rather than
            // throwing.
            var junk = new FileInfo(Path.Combine(dir.FullName, "junk.zip"));
            File.WriteAllText(junk.FullName, "not a zip");
            Assert.False(ZipEmailFileUtility.IsZipFileReadable(junk));
        }

        /// <summary>
        /// Zip writes an archive with the given name, and IsZipFileReadable is false for the plain
        /// source file. UnzipFiles restores the entry under its original name, data.txt.
        /// </summary>
        [Fact]
        public void ZipFileZipsAndUnzipsAll()
        {
            var dir = TestUtil.NewTempFolder();
            var file = new FileInfo(Path.Combine(dir.FullName, "data.txt"));
            File.WriteAllText(file.FullName, "payload");
            var zip = ZipFile.Zip(file, dir.FullName, "data.zip");
            Assert.True(ZipFile.IsZipFileReadable(zip));
            Assert.False(ZipFile.IsZipFileReadable(file));

            var output = dir.CreateSubdirectory("x");
            ZipFile.UnzipFiles(zip, output.FullName);
            Assert.Equal("payload", File.ReadAllText(Path.Combine(output.FullName, "data.txt")));
        }
    }
}
