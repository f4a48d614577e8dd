/*
 * Holds a client version as major and minor numbers, built either from two integers or from a
 * dotted string, and derives whether that client supports allowances. Both constructors go through
 * Initialise, so the flag is always computed by the same rule.
 */
using System;

namespace SolnoRix
{
    /// <summary>
    /// Encapsulates a version compatibility, broken down into major and minor values.
    /// </summary>
    public class ProxyClientVersion
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }
        public bool SupportsAllowances { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        public ProxyClientVersion(int major, int minor)
        {
            Initialise(major, minor);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="version"></param>
        public ProxyClientVersion(string version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            var versionParts = version.Split(new[] { '.' });

            if (versionParts.Length < 2)
            {
                throw new ArgumentException("version must have at least major and minor e.g. 2.1");
            }

            // Only the first two dot-separated parts are read, so "2.1.7" gives major 2 and minor
            // 1 and the rest is ignored; int.Parse throws FormatException for a part like "x" in
            // "2.x".
            var major = int.Parse(versionParts[0]);
            var minor = int.Parse(versionParts[1]);

            Initialise(major, minor);
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", Major, Minor);
        }

        private void Initialise(int major, int minor)
        {
            Major = major;
            Minor = minor;
            SupportsAllowances = false;

            // Allowances need version 2.1 or later: 1.9 and 2.0 give false, while 2.1 and 3.0 give
            // true.
            if ((Major == 2) && (Minor >= 1))
            {
                SupportsAllowances = true;
            }
            else if (Major > 2)
            {
                SupportsAllowances = true;
            }
        }
    }
}
