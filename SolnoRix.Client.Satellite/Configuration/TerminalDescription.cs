/*
 * Pairs a TerminalType with fixed display text chosen once in the constructor. Both values are
 * read-only afterwards, so a different type needs a new instance.
 */
namespace SolnoRix.Client.Satellite.Configuration
{
    public class TerminalDescription
    {
        private readonly TerminalType _type;
        private readonly string _description;

        public TerminalType Type
        {
            get { return _type; }
        }

        public string Description
        {
            get { return _description; }
        }


        public TerminalDescription(TerminalType type)
        {
            _type = type;

            // Each named member has its own case, so a new TerminalType member needs a case added
            // here or it falls through to the default.
            switch (_type)
            {
                case TerminalType.DirectConnection:
                    _description = "Direct Connection";
                    break;
                case TerminalType.InmarsatFleetBroadBand:
                    _description = "Inmarsat Fleet BroadBand";
                    break;
                case TerminalType.IridiumOpenPort:
                    _description = "Iridium Open Port";
                    break;
                case TerminalType.AutomaticConnection:
                    _description = "Automatic Connection";
                    break;
                case TerminalType.RasConnection:
                    _description = "Dial-up Networking";
                    break;
                // Any value without a case above ends up as "Unknown", for example a cast from 1,
                // which no TerminalType member uses.
                default:
                    _description = "Unknown";
                    break;
            }
        }
    }
}
