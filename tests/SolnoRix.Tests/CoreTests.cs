/*
 * Checks small core types in isolation, with no network or files: website permission lookup by
 * regex pattern, parsing of a proxy request line, proxy client version rules, and parsing and
 * validation of session and installation identifiers. Each test builds its own objects and asserts
 * on the results, so the tests share no state and can run in any order.
 */
using System;
using SolnoRix.Http;
using SolnoRix.Www;
using Xunit;

namespace SolnoRix.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// The host news.example.com matches the PrePaid pattern as well as the PostPaid one, and
        /// the lookup gives PostPaid, so PostPaid takes priority. The upper-case host still
        /// matches.
        /// </summary>
        [Fact]
        public void PostPaidPermissionWinsOverPrePaid()
        {
            var permissions = new UserWebSitePermissions();
            permissions.PrePaid.Add(new WebSitePermission(@"example\.com", null, false, true));
            permissions.PostPaid.Add(new WebSitePermission(@"news\.example\.com", null, false, false));
            // This pattern is not a valid regular expression. The Single check below expects the
            // list to hold only the first PrePaid entry, so adding this one must leave the list
            // unchanged.
            permissions.PrePaid.Add(new WebSitePermission(@"(bad", null, false, true));

            Assert.Equal(HttpPermission.PostPaid, permissions.GetHttpPermission("http://NEWS.example.com/a"));
            Assert.Equal(HttpPermission.PrePaid, permissions.GetHttpPermission("http://www.example.com/"));
            // A host that no pattern matches gives None.
            Assert.Equal(HttpPermission.None, permissions.GetHttpPermission("http://other.org/"));
            Assert.Single(permissions.PrePaid);
            // After Reset no pattern is left, so the host that matched PrePaid above now gives
            // None.
            permissions.Reset();
            Assert.Equal(HttpPermission.None, permissions.GetHttpPermission("http://www.example.com/"));
        }

        /// <summary>
        /// For GET the host comes from the absolute URL. For CONNECT it comes from host:port with
        /// the port dropped. A method the parser does not know makes the line invalid.
        /// </summary>
        [Fact]
        public void RequestLineGivesHost()
        {
            var get = new HttpRequestInfo("GET http://www.example.com/a HTTP/1.1");
            Assert.True(get.IsValidRequestLine);
            Assert.Equal("www.example.com", get.Host);
            Assert.Equal("example.com", new HttpRequestInfo("CONNECT example.com:443 HTTP/1.1").Host);
            Assert.False(new HttpRequestInfo("FETCH x HTTP/1.1").IsValidRequestLine);
        }

        /// <summary>
        /// Allowances need at least version 2.1: 2.0 and 1.9 fall short, while 2.1 and 3.0 pass.
        /// Only major and minor are kept, so 2.1.5 prints as 2.1. Text with no minor part is
        /// refused with ArgumentException.
        /// </summary>
        [Fact]
        public void AllowancesStartAtVersionTwoPointOne()
        {
            Assert.False(new ProxyClientVersion("2.0").SupportsAllowances);
            Assert.True(new ProxyClientVersion("2.1.5").SupportsAllowances);
            Assert.Equal("2.1", new ProxyClientVersion("2.1.5").ToString());
            Assert.True(new ProxyClientVersion(3, 0).SupportsAllowances);
            Assert.False(new ProxyClientVersion(1, 9).SupportsAllowances);
            Assert.Throws<ArgumentException>(() => new ProxyClientVersion("2"));
        }

        /// <summary>
        /// A Guid string round-trips through SessionId.TryParse. A failed InstallationId.TryParse
        /// leaves its out value null.
        /// </summary>
        [Fact]
        public void IdentifiersParseAndValidate()
        {
            var guid = Guid.NewGuid();
            SessionId session;
            Assert.True(SessionId.TryParse(guid.ToString(), out session));
            Assert.Equal(guid, session.Guid);
            InstallationId installation;
            Assert.False(InstallationId.TryParse("nope", out installation));
            Assert.Null(installation);

            // ValidateInstallationId tells apart four cases: a real Guid is Ok, empty text is
            // Empty, the all-zero Guid is NotSet, and other text is InvalidFormat. Ok maps to an
            // empty message.
            Assert.Equal(InstallationId.InstallationIdValidationResult.Ok, InstallationId.ValidateInstallationId(guid.ToString()));
            Assert.Equal(InstallationId.InstallationIdValidationResult.Empty, InstallationId.ValidateInstallationId(""));
            Assert.Equal(InstallationId.InstallationIdValidationResult.NotSet, InstallationId.ValidateInstallationId(Guid.Empty.ToString()));
            Assert.Equal(InstallationId.InstallationIdValidationResult.InvalidFormat, InstallationId.ValidateInstallationId("12-34"));
            Assert.Equal("", InstallationId.ValidationErrorMessage(InstallationId.InstallationIdValidationResult.Ok));
            Assert.Contains("not in the correct format", InstallationId.ValidationErrorMessage(InstallationId.InstallationIdValidationResult.InvalidFormat));
        }
    }
}
