/*
 * Maps the AutomaticFileTransfer configuration section through System.Configuration. The section
 * holds a collection of incoming rules and one outgoing element. That element carries an on/off
 * flag, a check interval and its own collection of outgoing rules. Both collections share a
 * generic base that creates elements of their rule type and adds or removes them by a key. Each
 * subclass supplies that key, which is the rule's name.
 */
using System.Configuration;

namespace SolnoRix.Client.AutoFileTransfer.Configuration
{
    /// <summary>
    /// The "AutomaticFileTransfer" section of AutoFileTransfer.config: the incoming rules, and the
    /// outgoing rules with their on/off switch and check interval.
    /// </summary>
    public class AftSection : ConfigurationSection
    {
        [ConfigurationProperty("IncomingFileTransfer")]
        public IncomingFileCollection IncomingFileTransfer
        {
            get { return (IncomingFileCollection)this["IncomingFileTransfer"]; }
        }

        [ConfigurationProperty("OutgoingFileTransfer")]
        public OutgoingFileTransferElement OutgoingFileTransfer
        {
            get { return (OutgoingFileTransferElement)this["OutgoingFileTransfer"]; }
        }
    }

    public class OutgoingFileTransferElement : ConfigurationElement
    {
        /// <summary>
        /// Outgoing transfer stays off unless the section sets this to true.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// Seconds between checks of the outgoing folders.
        /// </summary>
        [ConfigurationProperty("interval", DefaultValue = 60)]
        public int interval
        {
            get { return (int)this["interval"]; }
            set { this["interval"] = value; }
        }

        [ConfigurationProperty("OutgoingFiles")]
        public OutgoingFileCollection OutgoingFiles
        {
            get { return (OutgoingFileCollection)this["OutgoingFiles"]; }
        }
    }

    /// <summary>
    /// Rules are kept by name.
    /// </summary>
    public abstract class AftRuleCollection<T> : ConfigurationElementCollection where T : ConfigurationElement, new()
    {
        public void Add(T rule)
        {
            // The key stored for the rule is whatever GetElementKey returns for it, which is its
            // name.
            BaseAdd(rule);
        }

        public void Remove(T rule)
        {
            // Removes by name, so any rule with the same name is removed, even if it is not this
            // same instance.
            BaseRemove(GetElementKey(rule));
        }

        /// <summary>
        /// The new() constraint lets the base create empty elements of the rule type while the
        /// configuration file is read.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }
    }

    public class IncomingFileCollection : AftRuleCollection<IncomingFile>
    {
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((IncomingFile)element).name;
        }
    }

    public class OutgoingFileCollection : AftRuleCollection<OutgoingFile>
    {
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((OutgoingFile)element).name;
        }
    }
}
