using System;
using MimeKit.Utils;

namespace SolnoRix.Email
{
    public static class Rfc822DateTime
    {
        /// <summary>
        /// Reads an RFC 822 date, e.g. "Tue, 1 Dec 2026 10:00:00 +0000", as local time.
        /// </summary>
        public static bool TryParse(string text, out DateTime date)
        {
            DateTimeOffset value;
            var ok = DateUtils.TryParse(text, out value);
            date = ok ? value.LocalDateTime : DateTime.MinValue;
            return ok;
        }
    }
}
