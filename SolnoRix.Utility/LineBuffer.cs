/*
 * Bytes pass through one decoder kept for the life of the buffer and become text for
 * Write(string). Write(string) splits that text at each LF, queues every finished line and keeps
 * the rest as the part line. ReadLine drains the queue in the order the lines were finished.
 */
using System.Collections.Generic;
using System.Text;

namespace SolnoRix.Utility
{
    /// <summary>
    /// Collects text written in pieces and hands it back one complete line at a time, without its
    /// line end; a part line waits for the write that completes it.
    /// </summary>
    public class LineBuffer
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// The decoder is held across calls so that bytes of a character split between two writes
        /// can still decode; Latin-1 never has such leftovers.
        /// </summary>
        private readonly Decoder _decoder;
        private readonly Queue<string> _lines = new Queue<string>();
        private readonly StringBuilder _partLine = new StringBuilder();

        public LineBuffer()
            : this(TextEncodingUtility.Latin1)
        {
        }

        public LineBuffer(Encoding encoding)
        {
            _encoding = encoding;
            _decoder = encoding.GetDecoder();
        }

        public void Write(byte[] data)
        {
            // GetMaxCharCount is an upper bound, so the array always fits; only the first count
            // chars are used.
            var chars = new char[_encoding.GetMaxCharCount(data.Length)];
            var count = _decoder.GetChars(data, 0, data.Length, chars, 0);
            Write(new string(chars, 0, count));
        }

        public void Write(string text)
        {
            var start = 0;
            int end;
            while ((end = text.IndexOf('\n', start)) >= 0)
            {
                _partLine.Append(text, start, end - start);
                // Only a CR right before the LF is dropped, even one that arrived in an earlier
                // write: "a\r" then "\nb" queues "a" and leaves "b" waiting.
                if (_partLine.Length > 0 && _partLine[_partLine.Length - 1] == '\r')
                {
                    _partLine.Length--;
                }
                _lines.Enqueue(_partLine.ToString());
                _partLine.Length = 0;
                start = end + 1;
            }
            // Text after the last LF, including a lone CR, waits here for a later write.
            _partLine.Append(text, start, text.Length - start);
        }

        public string ReadLine()
        {
            // Null means no complete line yet, not end of data; a part line is never handed out.
            return _lines.Count > 0 ? _lines.Dequeue() : null;
        }
    }
}
