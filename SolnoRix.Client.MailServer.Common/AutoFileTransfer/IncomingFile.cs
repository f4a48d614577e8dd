/*
 * One incoming rule read from configuration. The name is required and is the rule's key in its
 * collection. from, subject and folder default to empty strings, overwrite defaults to false, and
 * enabled defaults to true.
 */
using System.Configuration;

namespace SolnoRix.Client.AutoFileTransfer.Configuration
{
    /// <summary>
    /// An incoming rule: attachments of mail whose sender contains "from" and whose subject
    /// matches the "subject" wildcard are saved to "folder".
    /// </summary>
    public class IncomingFile : ConfigurationElement
    {
        /// <summary>
        /// IsRequired makes loading the configuration fail when a rule has no name. IsKey makes it
        /// the collection's identity.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("from", DefaultValue = "")]
        public string from
        {
            get { return (string)this["from"]; }
            set { this["from"] = value; }
        }

        [ConfigurationProperty("subject", DefaultValue = "")]
        public string subject
        {
            get { return (string)this["subject"]; }
            set { this["subject"] = value; }
        }

        [ConfigurationProperty("folder", DefaultValue = "")]
        public string folder
        {
            get { return (string)this["folder"]; }
            set { this["folder"] = value; }
        }

        /// <summary>
        /// Off unless set.
        /// </summary>
        [ConfigurationProperty("overwrite", DefaultValue = false)]
        public bool overwrite
        {
            get { return (bool)this["overwrite"]; }
            set { this["overwrite"] = value; }
        }

        /// <summary>
        /// A rule is on unless it sets enabled to false.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }
    }
}
