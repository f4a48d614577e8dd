using System.Text;

namespace SolnoRix.Utility
{
    public static class TextEncodingUtility
    {
        /// <summary>
        /// ISO-8859-1: one byte for each character, so byte counts and character counts agree.
        /// </summary>
        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    }
}
