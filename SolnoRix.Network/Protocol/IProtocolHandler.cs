/*
 * Contract a session drives: Write takes received bytes, Read yields pending output.
 */
namespace SolnoRix.Network.Protocol
{
    public interface IProtocolHandler
    {
        bool IsProtocolFinished
        {
            get;
        }

        byte[] Read();

        void Write(byte[] incomingData);
    }
}
