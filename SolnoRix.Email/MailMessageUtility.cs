/*
 * Reads the date, header values and body text from a Dart.Mail MailMessage, using fallbacks where
 * those parts are missing or unreadable. GetDate uses the parsed Date, then the raw Date header,
 * and finally the current UTC time. GetHeaderValue returns one stored value for a name, while
 * GetHeaderValues gathers every non-empty value for a name, case-insensitively, from the main
 * headers and from Headers.Duplicates, so repeated headers are all returned. GetBodyText turns any
 * exception from reading the text into an empty string.
 */
using System;
using System.Collections.Generic;
using Dart.Mail;

namespace SolnoRix.Email
{
    public static class MailMessageUtility
    {
        public static DateTime GetDate(MailMessage message)
        {
            DateTime parsedDate = new DateTime();

            try
            {
                var date = message.Date;

                // A Date equal to default(DateTime), midnight of year 1, counts as unset. The raw
                // Date header is then parsed as RFC 822, and if it is empty or fails to parse, the
                // current UTC time is used.
                if (date.Equals(new DateTime(1, 1, 1, 0, 0, 0)))
                {
                    string headerValue = GetHeaderValue(message, "Date");

                    if (!string.IsNullOrEmpty(headerValue) && Rfc822DateTime.TryParse(headerValue, out parsedDate))
                    {
                        date = parsedDate;
                    }
                    else
                    {
                        date = DateTime.UtcNow;
                    }
                }
                return date;
            }
            catch
            {
                // Ignore parsing errors, use current datetime.
            }

            // This line is reached only when reading or parsing the date threw.
            return DateTime.UtcNow;
        }

        public static string GetHeaderValue(MailMessage message, string headerName)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (headerName == null)
            {
                throw new ArgumentNullException("headerName");
            }

            if (headerName.Length == 0)
            {
                throw new ArgumentException("headerName cannot be empty.");
            }

            // Only the value stored under this key is returned, and a null value becomes empty.
            // Repeated headers need GetHeaderValues.
            if (message.Headers.ContainsKey(headerName))
            {
                return message.Headers[headerName].Value ?? string.Empty;
            }

            return string.Empty;
        }

        public static IList<string> GetHeaderValues(MailMessage message, string headerName)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (headerName == null)
            {
                throw new ArgumentNullException("headerName");
            }

            if (headerName.Length == 0)
            {
                throw new ArgumentException("headerName cannot be empty.");
            }

            IList<string> headerValues = new List<string>();

            foreach (var header in message.Headers)
            {
                // The name comparison ignores case, so "Received" and "received" both match. Empty
                // values are skipped, which keeps them out of counts such as the hop count.
                if (header.Key.Equals(headerName, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(header.Value.Value))
                {
                    headerValues.Add(header.Value.Value);
                }
            }

            // Values from Duplicates are appended after those from the main collection, so every
            // repeated header with this name is included.
            foreach (HeaderField duplicateHeader in message.Headers.Duplicates)
            {
                if (duplicateHeader.Name.Equals(headerName, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(duplicateHeader.Value))
                {
                    headerValues.Add(duplicateHeader.Value);
                }
            }

            return headerValues;
        }

        public static string GetBodyText(MailMessage message)
        {
            try
            {
                // Leading and trailing whitespace is removed from the body.
                return message.Text.Trim();
            }
            catch
            {
                // .Text can cause null reference exception if encoding is missing... Or may throw something else
                // Returning empty for now.
            }

            return string.Empty;
        }
    }
}
