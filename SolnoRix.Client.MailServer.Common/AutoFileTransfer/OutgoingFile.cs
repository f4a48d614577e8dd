/*
 * One outgoing rule read from configuration. The name is required and is the collection key.
 * pattern defaults to "*.*", which matches every file name. batch defaults to false, archive and
 * enabled default to true, and every other text attribute defaults to empty.
 */
using System.Configuration;

namespace SolnoRix.Client.AutoFileTransfer.Configuration
{
    /// <summary>
    /// An outgoing rule: files in "folder" matching "pattern" are mailed from "from" to "to", in
    /// one mail when batched, then archived to Backup or deleted.
    /// </summary>
    public class OutgoingFile : ConfigurationElement
    {
        /// <summary>
        /// IsRequired makes loading fail when a rule has no name. IsKey makes the name the rule's
        /// identity in OutgoingFileCollection.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("folder", DefaultValue = "")]
        public string folder
        {
            get { return (string)this["folder"]; }
            set { this["folder"] = value; }
        }

        /// <summary>
        /// With the default "*.*", every file in the folder matches.
        /// </summary>
        [ConfigurationProperty("pattern", DefaultValue = "*.*")]
        public string pattern
        {
            get { return (string)this["pattern"]; }
            set { this["pattern"] = value; }
        }

        /// <summary>
        /// Off by default, so batching must be turned on for each rule.
        /// </summary>
        [ConfigurationProperty("batch", DefaultValue = false)]
        public bool batch
        {
            get { return (bool)this["batch"]; }
            set { this["batch"] = value; }
        }

        /// <summary>
        /// On by default, so files go to Backup rather than being deleted unless set to false.
        /// </summary>
        [ConfigurationProperty("archive", DefaultValue = true)]
        public bool archive
        {
            get { return (bool)this["archive"]; }
            set { this["archive"] = value; }
        }

        /// <summary>
        /// from and to default to empty strings, so a rule meant to send mail needs both set.
        /// </summary>
        [ConfigurationProperty("from", DefaultValue = "")]
        public string from
        {
            get { return (string)this["from"]; }
            set { this["from"] = value; }
        }

        [ConfigurationProperty("to", DefaultValue = "")]
        public string to
        {
            get { return (string)this["to"]; }
            set { this["to"] = value; }
        }

        [ConfigurationProperty("subject", DefaultValue = "")]
        public string subject
        {
            get { return (string)this["subject"]; }
            set { this["subject"] = value; }
        }

        [ConfigurationProperty("message", DefaultValue = "")]
        public string message
        {
            get { return (string)this["message"]; }
            set { this["message"] = value; }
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
