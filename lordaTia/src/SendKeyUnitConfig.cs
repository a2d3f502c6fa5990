/*
 * Maps the send-key section, which has the same shape as the protocol section. It holds descriptor
 * and button lists keyed by name, named layouts that each hold a keyed list of key entries with a
 * type and a value, and an active attribute that picks the layout Layout returns. The CDATA
 * handling used by every CDataElement in these sections is defined here too.
 * CDataConfigurationElement reads an element's whole content into its cdata property and writes it
 * back as one CDATA block, and CDataElement exposes that property as Text.
 */
using System;
using System.Configuration;
using System.Xml;
namespace lordaTia
{
    /// <summary>
    /// A memberless marker that can only be placed on properties; it takes part in no reading or
    /// writing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CDataConfigurationPropertyAttribute : Attribute
    {
        public CDataConfigurationPropertyAttribute() { }
    }

    public class SendKeySection : ConfigurationSection
    {
        public SendKeySection() { }
        public SendKeyLayout Layout
        {
            // Returns null when Active names no layout, including its empty default unless some
            // layout is keyed by the empty string.
            get { return this.Layouts[this.Active]; }
        }
        [ConfigurationProperty("active", DefaultValue = "", IsRequired = false)]
        public string Active
        {
            get { return (string)this["active"]; }
            set { this["active"] = value; }
        }
        // Descriptor
        [ConfigurationProperty("sendKeyDescriptor", IsDefaultCollection = false)]
        public SendKeyDescriptorCollection Descriptors
        { get { return (SendKeyDescriptorCollection)this["sendKeyDescriptor"]; } }
        // String buttons that can be associated with any text string 0x1F
        [ConfigurationProperty("sendKeyButton", IsDefaultCollection = false)]
        public SendKeyButtonCollection Buttons
        { get { return (SendKeyButtonCollection)this["sendKeyButton"]; } }
        // Layout    
        [ConfigurationProperty("sendKeyLayout", IsDefaultCollection = false)]
        public SendKeyLayoutCollection Layouts
        { get { return (SendKeyLayoutCollection)this["sendKeyLayout"]; } }
    }
    // String buttons that can be associated with large chunks of text such as station identifiers
    public class SendKeyDescriptorCollection : ConfigurationElementCollection
    {
        public SendKeyDescriptorCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new SendKeyDescriptor();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((SendKeyDescriptor)element).Key;
        }
        public SendKeyDescriptor this[int index]
        {
            get { return (SendKeyDescriptor)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public SendKeyDescriptor this[string Name]
        {
            get { return (SendKeyDescriptor)BaseGet(Name); }
        }

        public bool ContainsKey(string Name)
        {
            // True when a descriptor with that key exists, relying on the string indexer's null
            // for a missing key.
            return (null == this[Name]) ? false : true;
        }
    }
    // String buttons that can be associated with any string of characters 0x1F                
    public class SendKeyButtonCollection : ConfigurationElementCollection
    {
        public SendKeyButtonCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new SendKeyButton();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((SendKeyButton)element).Key;
        }
        public SendKeyButton this[int index]
        {
            get { return (SendKeyButton)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public SendKeyButton this[string Name]
        {
            get { return (SendKeyButton)BaseGet(Name); }
        }

        public bool ContainsKey(string Name)
        {
            // Same null-based test as for descriptors, applied to buttons.
            return (null == this[Name]) ? false : true;
        }
    }
    public class SendKeyDescriptor : ConfigurationElement
    {
        public SendKeyDescriptor() { }
        [ConfigurationProperty("key", IsRequired = true, IsKey = true)]
        public string Key
        { get { return (string)this["key"]; } }
    }
    public class SendKeyButton : ConfigurationElement
    {
        public SendKeyButton() { }
        [ConfigurationProperty("key", IsRequired = true, IsKey = true)]
        public string Key
        { get { return (string)this["key"]; } }
    }
    // Layout
    public class SendKeyLayoutCollection : ConfigurationElementCollection
    {
        public SendKeyLayoutCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new SendKeyLayout();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((SendKeyLayout)element).Key;
        }
        new public int Count { get { return base.Count; } }
        public SendKeyLayout this[int index]
        {
            get { return (SendKeyLayout)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public SendKeyLayout this[string Name]
        {
            get { return (SendKeyLayout)BaseGet(Name); }
        }
        /// <summary>
        /// Returns Count - 1 after adding, the position of the last element. Example: with one
        /// layout present, Add returns 1.
        /// </summary>
        public int Add(SendKeyLayout skl)
        {
            BaseAdd(skl);
            return this.Count - 1;
        }
        public void RemoveAt(int index)
        {
            // Indexes outside 0 to Count - 1 are ignored. Example: with two layouts, RemoveAt(2)
            // does nothing.
            if (index < 0 || index >= this.Count) return;
            BaseRemoveAt(index);
        }
        public bool ContainsKey(string Name)
        {
            return (this[Name] == null) ? false : true;
        }
    }

    public class SendKeyLayout : ConfigurationElement
    {
        public SendKeyLayout() { }
        /// <summary>
        /// Builds a layout in code. The description is wrapped for CDATA output, the layout starts
        /// enabled, and its key list starts empty.
        /// </summary>
        public SendKeyLayout(string key, string description)
        {
            this.Key = key;
            this.Description = new CDataElement(description);
            this.Enabled = true;
            this.Keys =  new SendKeyKeyCollection();
        }
        [ConfigurationProperty("key", DefaultValue = "sendkeylayout01", IsRequired = true, IsKey = true)]
        public string Key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }
        [ConfigurationProperty("enabled", DefaultValue = "true", IsRequired = false)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }
        // Description
        [ConfigurationProperty("description", IsRequired = false)]
        public CDataElement Description
        {
            get { return (CDataElement)this["description"]; }
            set { this["description"] = value; }
        }
        // Keys
        [ConfigurationProperty("keys", IsDefaultCollection = false)]
        public SendKeyKeyCollection Keys
        {
            get { return (SendKeyKeyCollection)this["keys"]; }
            set { this["keys"] = value; }
        }
    }
    public class SendKeyKeyCollection : ConfigurationElementCollection
    {
        public SendKeyKeyCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new SendKeyKeyElement();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((SendKeyKeyElement)element).Key;
        }
        new public int Count { get { return base.Count; } }
        new public void Clear() { base.BaseClear(); }
        public SendKeyKeyElement this[int index]
        {
            get { return (SendKeyKeyElement)BaseGet(index); }
            set
            {
                // Replaces in place: removing, then inserting at the same index, keeps the order.
                // Example: keys [k0, k1, k2], assigning k9 to index 2 gives [k0, k1, k9].
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public SendKeyKeyElement this[string Name]
        {
            get { return (SendKeyKeyElement)BaseGet(Name); }
            // Replaces by key: any entry keyed Name is removed and value is appended at the end,
            // stored under its own Key rather than under Name. Example: [k0, k1], setting
            // this["k0"] to a new k0 gives [k1, k0].
            set
            {
                if (BaseGet(Name) != null) BaseRemove(Name);
                BaseAdd(value);
            }
        }
    }
    public class SendKeyKeyElement : ConfigurationElement
    {
        public SendKeyKeyElement() { }
        /// <summary>
        /// Builds one key entry in code. All three values go into the property bag through the
        /// setters, so the entry is complete without reading XML.
        /// </summary>
        public SendKeyKeyElement(string key, int type, string value)
        {
            this.Key = key;
            this.Type = type;
            this.Value = value;
        }

        [ConfigurationProperty("key", DefaultValue = "key0", IsRequired = true, IsKey = true)]
        public string Key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }
        /// <summary>
        /// Type is an int, so a type attribute that is not a number fails when the section is
        /// loaded.
        /// </summary>
        [ConfigurationProperty("type", DefaultValue = "1", IsRequired = true)]
        public int Type
        {
            get { return (int)this["type"]; }
            set { this["type"] = value; }
        }
        [ConfigurationProperty("value", DefaultValue = "", IsRequired = true)]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
    /// <summary>
    /// An element whose text is one CDATA section, kept in its cdata property.
    /// </summary>
    public class CDataConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Replaces the base reading entirely. The element's text and CDATA content are read into
        /// cdata as one string, and the reader moves past the end tag. Attributes on the element
        /// are therefore not mapped, and a child element makes ReadElementContentAsString throw.
        /// </summary>
        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            this["cdata"] = reader.ReadElementContentAsString();
        }
        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            // Writes the text as one CDATA section, so WriteCData throws if the text contains the
            // CDATA end marker. Returning true tells the configuration system the element has
            // content, even when a null writer means nothing is written.
            if (writer != null) writer.WriteCData((string)this["cdata"]);
            return true;
        }
    }
    public class CDataElement : CDataConfigurationElement
    {
        public CDataElement() { }
        /// <summary>
        /// Lets code wrap a plain string, as the layout constructors do for their descriptions.
        /// </summary>
        public CDataElement(string text)
        {
            this.Text = text;
        }
        // Text
        [CDataConfigurationProperty]   // This is just a flag for tracing and is not used by any code.
        [ConfigurationProperty("cdata", IsRequired = false, IsKey = true)]
        public string Text
        {
            get { return (string)this["cdata"]; }
            set { this["cdata"] = value; }
        }

        public override string ToString()
        {
            // Makes a CDataElement format as its text wherever it is used as a string.
            return this.Text;
        }
    }
} 
