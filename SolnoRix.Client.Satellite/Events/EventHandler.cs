/*
 * Declares the handler signatures for the four terminal events, each taking the sender and its
 * matching EventArgs payload.
 */
namespace SolnoRix.Client.Satellite.Events
{
    public delegate void ConnectionStatusEventHandler(object sender, ConnectionStatusEventArgs e);
    public delegate void SignalStrengthEventHandler(object sender, SignalStrengthEventArgs e);
    public delegate void PositionEventHandler(object sender,PositioningEventArgs e);
    public delegate void SatelliteExceptionEventHandler(object sender,SatelliteExceptionEventArgs e);
}
