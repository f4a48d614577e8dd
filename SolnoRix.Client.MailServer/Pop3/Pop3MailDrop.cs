/*
 * Manages one signed-in user's POP3 mail drop, held as a dictionary from message number to item,
 * and produces the reply text for STAT, LIST, UIDL, DELE, RSET and the update done at QUIT.
 * Deletion is a flag: DELE sets it, every count, size and listing skips flagged items, and RSET
 * clears it. Only Update acts on flagged items, calling each one's Update and removing it from the
 * dictionary. RETR hands back the item itself, not a reply string, so the caller can stream the
 * message body.
 */
using System.Collections.Generic;
using System.Text;
using SolnoRix.Client.MailServer.EmailStorage;

namespace SolnoRix.Client.MailServer.Pop3
{
    public class Pop3MailDrop
    {
        private const string NoSuchMessageResponse = "-ERR No such message\r\n";

        /// <summary>
        /// Keyed by POP3 message number; entries stay in place while flagged and are only removed
        /// by Update.
        /// </summary>
        private readonly Dictionary<int, IMailDropItem> _mailDropItems;

        public Pop3MailDrop(Dictionary<int, IMailDropItem> mailDropItems)
        {
            _mailDropItems = mailDropItems;
        }

        /// <summary>
        /// Sums Mail.Size over items not flagged as deleted, in a long; e.g. sizes 100, 200 and 300
        /// with the 200 flagged give 400.
        /// </summary>
        public long MailBoxSize
        {
            get
            {
                long mailBoxSize = 0;
                foreach (IMailDropItem mailDropItem in _mailDropItems.Values)
                {
                    if (mailDropItem.Deleted == false)
                    {
                        mailBoxSize += mailDropItem.Mail.Size;
                    }
                }
                return mailBoxSize;
            }
        }

        /// <summary>
        /// Counts only items not flagged; the three items above with one flagged give 2.
        /// </summary>
        public int MessageCount
        {
            get
            {
                int activeMessages = 0;
                foreach (IMailDropItem mailDropItem in _mailDropItems.Values)
                {
                    if (mailDropItem.Deleted == false)
                    {
                        activeMessages++;
                    }
                }
                return activeMessages;
            }
        }

        /// <summary>
        /// Only sets the flag, so the message is still on disk until Update; an unknown number and
        /// a second DELE of the same number both get the -ERR reply.
        /// </summary>
        public string Dele(int msg)
        {
            if (_mailDropItems.ContainsKey(msg))
            {
                IMailDropItem mailDropItem = _mailDropItems[msg];
                if (mailDropItem.Deleted == false)
                {
                    mailDropItem.Deleted = true;
                    return "+OK\r\n";
                }
            }
            return NoSuchMessageResponse;
        }

        /// <summary>
        /// Multi-line reply: a status line with count and octets, then one "number size" line per
        /// live item in the dictionary's enumeration order.
        /// </summary>
        public string List()
        {
            StringBuilder response = new StringBuilder();

            response.Append(string.Format("+OK {0} messages ({1} octets)\r\n",
                                      MessageCount, MailBoxSize));

            foreach (IMailDropItem mailDropItem in _mailDropItems.Values)
            {
                if (mailDropItem.Deleted == false)
                {
                    response.Append(string.Format("{0} {1}\r\n",
                                                   mailDropItem.MessageNumber, mailDropItem.Mail.Size));
                }
            }
            // The lone dot ends the multi-line reply for the client.
            response.Append(".\r\n");

            return response.ToString();
        }

        public string List(int msg)
        {
            if (_mailDropItems.ContainsKey(msg))
            {
                IMailDropItem mailDropItem = _mailDropItems[msg];
                if (mailDropItem.Deleted == false)
                {
                    return string.Format("+OK {0} {1}\r\n", mailDropItem.MessageNumber, mailDropItem.Mail.Size);
                }
            }
            return NoSuchMessageResponse;
        }

        /// <summary>
        /// Returns null rather than an error string for unknown or flagged numbers; callers turn
        /// null into their own -ERR reply.
        /// </summary>
        public IMailDropItem Retr(int msg)
        {
            if (_mailDropItems.ContainsKey(msg))
            {
                IMailDropItem mailDropItem = _mailDropItems[msg];
                if (mailDropItem.Deleted == false)
                {
                    return mailDropItem; 
                }
            }
            return null;
        }

        public string Stat()
        {
            return string.Format("+OK {0} {1}\r\n", MessageCount, MailBoxSize);
        }

        /// <summary>
        /// Same shape as List, but each line carries the item's Uidl value instead of its size.
        /// </summary>
        public string Uidl()
        {
            StringBuilder response = new StringBuilder();

            response.Append("+OK\r\n");

            foreach (IMailDropItem mailDropItem in _mailDropItems.Values)
            {
                if (mailDropItem.Deleted == false)
                {
                    response.Append(string.Format("{0} {1}\r\n",
                                                   mailDropItem.MessageNumber, mailDropItem.Uidl));
                }
            }
            response.Append(".\r\n");

            return response.ToString();
        }

        public string Uidl(int msg)
        {
            if (_mailDropItems.ContainsKey(msg))
            {
                IMailDropItem mailDropItem = _mailDropItems[msg];
                if (mailDropItem.Deleted == false)
                {
                    return string.Format("+OK {0} {1}\r\n", mailDropItem.MessageNumber, mailDropItem.Uidl);
                }
            }
            return NoSuchMessageResponse;
        }

        /// <summary>
        /// Clears the flag on every item, so all DELEs made since sign-in are undone before the
        /// totals are reported.
        /// </summary>
        public string Rset()
        {
            foreach (IMailDropItem mailDropItem in _mailDropItems.Values)
            {
                mailDropItem.Deleted = false;
            }
            return string.Format("+OK maildrop has {0} messages ({1} octets)\r\n", MessageCount, MailBoxSize);
        }


        /// <summary>
        /// For each flagged item, calls its Update and removes it, then reports how many live
        /// messages are left.
        /// </summary>
        public string Update()
        {
            int messageCount = _mailDropItems.Count;

            // Visits keys 1 through the item count taken before any removal, so entries removed
            // inside the loop do not shrink the range being walked.
            for (int messageIndex = 1; messageIndex <= messageCount; messageIndex++)
            {
                IMailDropItem mailDropItem;
                if (_mailDropItems.TryGetValue(messageIndex, out mailDropItem) && mailDropItem.Deleted)
                {
                    mailDropItem.Update();
                    // Removes by the item's own MessageNumber, not by the loop index it was found
                    // under.
                    _mailDropItems.Remove(mailDropItem.MessageNumber);
                }
            }

            return string.Format("+OK {0} messages remain\r\n", MessageCount);
        }

    }

}
