/*
 * Shows bytes as kilobytes of 1024, e.g. 1536 as "1.5 KB".
 */
namespace SolnoRix.Utility
{
    public static class StringUtility
    {
        public static string FormatStringKilobytes(this long bytes)
        {
            return string.Format("{0:N1} KB", bytes / 1024.0);
        }
    }
}
