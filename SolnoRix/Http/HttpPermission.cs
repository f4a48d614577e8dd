namespace SolnoRix.Http
{
    /// <summary>
    /// Identifier for type of Http Permission.
    /// </summary>
    public enum HttpPermission
    {
        /// <summary>
        /// Do not charge the user.
        /// </summary>
        None,

        /// <summary>
        /// Modulate the PrePaid allowance.
        /// </summary>
        PrePaid,
        
        /// <summary>
        /// Modulate the PostPaid allowance.
        /// </summary>
        PostPaid,
    }
}
