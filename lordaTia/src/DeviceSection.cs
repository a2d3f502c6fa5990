/*
 * Maps one configuration section onto typed objects: four keyed lists of devices, commands, port
 * settings and preferred port names. Each list is read from the child element named in its
 * ConfigurationProperty attribute. Every list is a ConfigurationElementCollection subclass. It
 * builds its element type in CreateNewElement and files each element under the value GetElementKey
 * returns, so lookups by string go through the base class's keyed store. Devices and commands
 * carry their text in CDataElement children, whose content is read by CDataConfigurationElement.
 * The preferred-port list also has Add and Clear, so code can rebuild it from plain names.
 */
using System;
using System.Configuration;

namespace lordaTia
{
    public class DeviceSection : ConfigurationSection
    {
        public DeviceSection() { }
        // Collections        
        [ConfigurationProperty("device", IsDefaultCollection = false)]
        public DeviceCollection Devices
        { get { return (DeviceCollection)this["device"]; } }

        [ConfigurationProperty("command", IsDefaultCollection = false)]
        public CommandCollection Commands
        { get { return (CommandCollection)this["command"]; } }

        /// <summary>
        /// Key/value pairs for port settings; Value is handed back as the raw string, with no
        /// conversion to numbers or enums here.
        /// </summary>
        [ConfigurationProperty("port", IsDefaultCollection = false)]
        public PortPropertyCollection PortProperties
        { get { return (PortPropertyCollection)this["port"]; } }

        /// <summary>
        /// Names of ports to prefer, filed under the name itself rather than under a separate key
        /// attribute.
        /// </summary>
        [ConfigurationProperty("port_preferred", IsDefaultCollection = false)]
        public PortNameCollection PortNamesPreferred
        { get { return (PortNameCollection)this["port_preferred"]; } }
    }
    public class DeviceCollection : ConfigurationElementCollection
    {
        public DeviceCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new Device();
        }
        /// <summary>
        /// String indexer lookups compare against the key returned here, which for devices is the
        /// key attribute.
        /// </summary>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((Device)element).Key;
        }
        new public int Count { get { return base.Count; } }
        public Device this[int index]
        {
            get { return (Device)BaseGet(index); }
            // Replaces the element at a position: the old one is removed first and the new one is
            // inserted at the same index, so the order is kept. Example: with devices [a, b, c],
            // assigning d to index 1 gives [a, d, c].
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        /// <summary>
        /// BaseGet with a key returns null when no element has that key, so callers of this indexer
        /// must check for null.
        /// </summary>
        new public Device this[string Name]
        {
            get { return (Device)BaseGet(Name); }
        }
    }
    /// <summary>
    /// One device: a required key attribute plus type and name given as child elements, whose text
    /// CDataElement reads whole.
    /// </summary>
    public class Device : ConfigurationElement
    {
        public Device() { }
        // Key
        [ConfigurationProperty("key", DefaultValue = "device", IsRequired = true, IsKey = true)]
        public string Key
        { get { return (string)this["key"]; } }
        // Type
        [ConfigurationProperty("type", IsRequired = true)]
        public CDataElement Type
        {
            // The cast holds because the property type is CDataElement, so the configuration
            // system creates a CDataElement for the type child.
            get { return (CDataElement)this["type"]; }
        }
        // Name
        [ConfigurationProperty("name", IsRequired = false)]
        public CDataElement Name
        {
            get { return (CDataElement)this["name"]; }
        }
    }
    public class CommandCollection : ConfigurationElementCollection
    {
        public CommandCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new Command();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((Command)element).Key;
        }
        new public int Count { get { return base.Count; } }
        public Command this[int index]
        {
            get { return (Command)BaseGet(index); }
            set
            {
                // Same remove-then-insert replacement as in DeviceCollection, so the command keeps
                // its position in the list.
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public Command this[string Name]
        {
            get { return (Command)BaseGet(Name); }
        }
    }
    /// <summary>
    /// One command: its key attribute and an optional name child holding text.
    /// </summary>
    public class Command : ConfigurationElement
    {
        public Command() { }
        // Key
        [ConfigurationProperty("key", DefaultValue = "c0", IsRequired = true, IsKey = true)]
        public string Key
        { get { return (string)this["key"]; } }
        // Name
        [CDataConfigurationProperty]   // This is just a flag for tracing and is not used by any code.
        [ConfigurationProperty("name", IsRequired = false)]
        public CDataElement Name
        {
            get { return (CDataElement)this["name"]; }
        }
    }
    public class PortPropertyCollection : ConfigurationElementCollection
    {
        public PortPropertyCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new PortProperty();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((PortProperty)element).Key;
        }
        new public int Count { get { return base.Count; } }
        public PortProperty this[int index]
        {
            get { return (PortProperty)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public PortProperty this[string Name]
        {
            get { return (PortProperty)BaseGet(Name); }
        }
    }
    /// <summary>
    /// A single key/value setting; Value defaults to the empty string.
    /// </summary>
    public class PortProperty : ConfigurationElement
    {
        public PortProperty() { }
        // Key
        [ConfigurationProperty("key", DefaultValue = "pp0", IsRequired = true, IsKey = true)]
        public string Key
        { get { return (string)this["key"]; } }
        // value
        [ConfigurationProperty("value", DefaultValue = "", IsRequired = true)]
        public string Value
        { get { return (string)this["value"]; } }
    }
    public class PortNameCollection : ConfigurationElementCollection
    {
        public PortNameCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new PortName();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            // Unlike the other collections here, the element's Name is its key, so a port name is
            // looked up by itself.
            return ((PortName)element).Name;
        }
        new public int Count { get { return base.Count; } }
        /// <summary>
        /// Calling Clear before Add replaces the preferred list instead of extending it.
        /// </summary>
        new public void Clear() { base.BaseClear(); }

        /// <summary>
        /// Appends one PortName per string, in array order, each filed under that string. An empty
        /// array adds nothing, and a null array makes foreach throw NullReferenceException.
        /// Example: after Add(new[] { "COM3", "COM1" }) on an empty list, this[0].Name is COM3.
        /// </summary>
        public void Add(string[] names)
        {
            foreach (string n in names)
            {
                base.BaseAdd(new PortName(n));
            }
        }
        public PortName this[int index]
        {
            get { return (PortName)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public PortName this[string Name]
        {
            get { return (PortName)BaseGet(Name); }
        }
    }
    /// <summary>
    /// A port name; the name is also its key.
    /// </summary>
    public class PortName : ConfigurationElement
    {
        public PortName() { }
        public PortName(string name)
        {
            // Writes straight into the property bag because Name has no setter; this is how Add
            // builds elements from plain strings.
            this["name"] = name;
        }
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        { get { return (string)this["name"]; } }
    }
}
