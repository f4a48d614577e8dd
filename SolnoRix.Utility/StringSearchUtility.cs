using System.Text.RegularExpressions;

namespace SolnoRix.Utility
{
    public static class StringSearchUtility
    {
        /// <summary>
        /// Matches the whole text against a pattern where * stands for any run of characters and ? for one.
        /// </summary>
        public static bool WildcardSearchIsMatch(string text, string pattern, bool ignoreCase)
        {
            var regex = "^" + Regex.Escape(pattern ?? string.Empty).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(text ?? string.Empty, regex, (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None) | RegexOptions.Singleline);
        }
    }
}
