/*
 * Defines Guid-backed identifiers for proxy client sessions and installations, plus an enumeration
 * of remote host types. Each identifier class wraps a Guid fixed at construction, generates a new
 * random one when built without arguments, and offers a TryParse that turns any failure of the
 * Guid constructor into a false result. InstallationId adds a validation step that sorts a string
 * into empty, malformed, unset or usable, and maps each outcome to a message for the user.
 */
using System;

namespace SolnoRix
{
	/// <summary>
	/// Values are numbered explicitly from 1, so the default value 0 matches no named member.
	/// </summary>
	public enum RemoteHostType
	{
        Http = 1
        , Xmpp = 2
        , Pop3 = 3
        , Smtp = 4
        , Imap = 5
	}

	/// <summary>
	/// An identifier for a Proxy Client Session.
	/// </summary>
	public sealed class SessionId
	{
        private Guid _id = Guid.Empty;

        public SessionId()
            : this(Guid.NewGuid())
        {
        }

        public SessionId(Guid id)
        {
            _id = id;
        }

        public static bool TryParse(string id, out SessionId identifier)
        {
            bool okay = true;
            identifier = null;
            // Any exception from the Guid constructor, such as for null or a badly formatted
            // string, is caught here; identifier stays null whenever false is returned.
            try
            {
                Guid guid = new Guid(id);
                identifier = new SessionId(guid);
            }
            catch
            {
                okay = false;
            }
            return okay;
        }
        
        public override string ToString()
        {
            return _id.ToString();
        }

        public Guid Guid
        {
            get { return _id; }
        }
	}

    /// <summary>
    /// An identifier for an Proxy Consultant Installation.
    /// </summary>
    public sealed class InstallationId
    {
        private Guid _id = Guid.Empty;

        public InstallationId()
            : this(Guid.NewGuid())
        {
        }

        public InstallationId(Guid id)
        {
            _id = id;
        }

        public static bool TryParse(string id, out InstallationId identifier)
        {
            bool okay = true;
            identifier = null;
            try
            {
                Guid guid = new Guid(id);
                identifier = new InstallationId(guid);
            }
            catch
            {
                okay = false;
            }
            return okay;
        }


        public override string ToString()
        {
            return _id.ToString();
        }

        public Guid Guid
        {
            get { return _id; }
        }


        public enum InstallationIdValidationResult
        {
            Ok,
            NotSet,
            Empty,
            InvalidFormat
        }

        /// <summary>
        /// Checks run in order: null or empty gives Empty, a string the Guid constructor rejects
        /// gives InvalidFormat, a parsed value equal to Guid.Empty gives NotSet, and anything else
        /// gives Ok.
        /// </summary>
        public static InstallationIdValidationResult ValidateInstallationId(string valueString)
        {
            try
            {
                if (string.IsNullOrEmpty(valueString))
                {
                    return InstallationIdValidationResult.Empty;
                }

                InstallationId installationId;
                
                if (!InstallationId.TryParse(valueString, out installationId))
                {
                    return InstallationIdValidationResult.InvalidFormat;
                }
                // TryParse succeeds for Guid.Empty, so this separate comparison is what reports
                // NotSet instead of Ok.
                if (Guid.Empty.Equals(installationId.Guid))
                {
                    return InstallationIdValidationResult.NotSet;
                }

                return InstallationIdValidationResult.Ok;
            }
            catch
            {
            }

            return InstallationIdValidationResult.InvalidFormat;
        }


        /// <summary>
        /// Ok maps to an empty string, so callers can treat an empty message as meaning no error;
        /// each failure case returns a sentence naming the identifier followed by a line on where
        /// to obtain one.
        /// </summary>
        public static string ValidationErrorMessage(InstallationIdValidationResult validationResult)
        {
            switch (validationResult)
            {
                case InstallationIdValidationResult.Ok:
                    {
                        return string.Empty;
                    }
                case InstallationIdValidationResult.NotSet:
                    {
                        return string.Format("The '{0}' has not been set.  {1}",
                            "Installation Identifier",
                            "Contact Service Desk (servicedesk@service-desk.example) for your unique 'Installation Identifier'."
                            );
                    }
                case InstallationIdValidationResult.Empty:
                    {
                        return string.Format("The '{0}' is empty.  {1}",
                            "Installation Identifier",
                            "Contact Service Desk (servicedesk@service-desk.example) for your unique 'Installation Identifier'."
                            );
                    }
                case InstallationIdValidationResult.InvalidFormat:
                    {
                        return string.Format("The '{0}' is not in the correct format.  {1}",
                            "Installation Identifier",
                            "Contact Service Desk (servicedesk@service-desk.example) for your unique 'Installation Identifier'."
                            );
                    }
                // Any value outside the four named members, reachable through a cast, also yields
                // an empty string, the same result as Ok.
                default:
                    {
                        // should never get here
                        return string.Empty;
                    }
            }
        }
    }
}
