/*
 * Lists the two choices for FleetBroadBandActivationCommandType, stored as 0 and 1.
 */
namespace SolnoRix.Client.Satellite.Configuration
{
    public enum PdpContextActivationCommandType
    {
        AtCgAct,
        AtIaPppConnect
    }
}
