/*
 * Walks a byte array with a position that moves past each LF. ReadLine returns a copy of each line
 * and null once the data is used up.
 */
using System;

namespace SolnoRix.Utility
{
    /// <summary>
    /// Reads the lines of a block of bytes, each without its CR/LF.
    /// </summary>
    public class LineReader
    {
        private readonly byte[] _data;
        private int _position;

        public LineReader(byte[] data)
        {
            _data = data;
        }

        public byte[] ReadLine()
        {
            if (_position >= _data.Length)
            {
                return null;
            }
            var end = Array.IndexOf(_data, (byte)'\n', _position);
            // A last line without LF ends at the array's end, so "a\r\nb" gives "a", then "b",
            // then null; "a\n" gives only "a".
            var next = end < 0 ? _data.Length : end + 1;
            if (end < 0)
            {
                end = _data.Length;
            }
            if (end > _position && _data[end - 1] == '\r')
            {
                end--;
            }
            var line = new byte[end - _position];
            Array.Copy(_data, _position, line, 0, line.Length);
            _position = next;
            return line;
        }
    }
}
