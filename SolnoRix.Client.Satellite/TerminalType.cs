namespace SolnoRix.Client.Satellite
{
    // Definitions for each type of satellite terminals supported

    public enum TerminalType
    {
        /// <summary>
        /// Numbers are stored in settings, so they must not change; 1 is not assigned to any
        /// member.
        /// </summary>
        DirectConnection        = 0,    // Direct IP Connection
        InmarsatFleetBroadBand  = 2,    // Inmarsat Fleet BroadBand Terminal
        IridiumOpenPort         = 3,    // Iridium OpenPort Terminal
        RasConnection           = 4,    // Dialup Networking Connection
        AutomaticConnection     = 5     // Automatic Connection
    }
}
