using System;

namespace SolnoRix.Email
{
    /// <summary>
    /// Names of stored mail files: plain (.eml), compressed for the outbound queue (.zip) and held
    /// back in it (.hold).
    /// </summary>
    public static class EmailFileName
    {
        public const string EmailFileExtension = ".eml";
        public const string EmailFileSpec = "*" + EmailFileExtension;
        public const string CompressedEmailFileExtension = ".zip";
        public const string CompressedEmailFileSpec = "*" + CompressedEmailFileExtension;
        public const string OnHoldEmailFileExtension = ".hold";
        public const string OnHoldEmailFileSpec = "*" + OnHoldEmailFileExtension;

        /// <summary>
        /// A new .eml name that sorts by the time it was made.
        /// </summary>
        public static string GetNewUniqueEmailFileName()
        {
            return string.Format("{0:yyyyMMddHHmmssfffffff}_{1:N}{2}", DateTime.UtcNow, Guid.NewGuid(), EmailFileExtension);
        }
    }
}
