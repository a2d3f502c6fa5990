/*
 * Maps the protocol section: a list of protocol descriptors, a list of named layouts each holding
 * its own column collection, and an active attribute naming the layout in use. Layout resolves
 * that name through the layout collection's key lookup, so changing Active changes which layout it
 * returns. Layouts can be built in code from a key and a description, added, and removed by index.
 * Columns can be replaced by position or by key.
 */
using System;
using System.Configuration;
 
namespace lordaTia
{
    public class ProtocolSection : ConfigurationSection
    {
        public ProtocolSection(){}
        /// <summary>
        /// Returns null when no layout has the key held in Active, for example when Active keeps
        /// its empty default and no layout is keyed by the empty string.
        /// </summary>
        public ProtocolLayout Layout
        {
            get { return this.Layouts[this.Active]; }
        }
        [ConfigurationProperty("active", DefaultValue="", IsRequired=false)]
        public string Active
        {
            get { return (string)this["active"]; }
            // Setting Active changes only the in-memory section; it reaches the file when the
            // owning Configuration is saved.
            set { this["active"] = value; }
        }
        [ConfigurationProperty("protocolDescriptor", IsDefaultCollection=false)]
        public ProtocolDescriptorCollection Descriptors
        { get { return (ProtocolDescriptorCollection)this["protocolDescriptor"]; } }

        [ConfigurationProperty("protocolLayout", IsDefaultCollection=false)]
        public ProtocolLayoutCollection Layouts
        { get { return (ProtocolLayoutCollection)this["protocolLayout"]; } }

    }
    
    public class ProtocolDescriptorCollection : ConfigurationElementCollection
    {
        public ProtocolDescriptorCollection(){ }
        protected override ConfigurationElement CreateNewElement()
        {
            return new ProtocolDescriptor();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((ProtocolDescriptor)element).Key;
        }
        public ProtocolDescriptor this[int index]
        {
            get { return (ProtocolDescriptor)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public ProtocolDescriptor this[string Name]
        {
            get { return (ProtocolDescriptor)BaseGet(Name); }
        }
        public bool ContainsKey(string Name)
        {
            // True when a descriptor with that key exists; this relies on the string indexer
            // returning null for a missing key.
            return (null == this[Name]) ? false : true;
        }
    }
    
    public class ProtocolLayoutCollection : ConfigurationElementCollection
    {
        public ProtocolLayoutCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new ProtocolLayout();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((ProtocolLayout)element).Key;
        }
        new public int Count { get { return base.Count; } }
        public ProtocolLayout this[int index]
        {
            get { return (ProtocolLayout)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public ProtocolLayout this[string Name]
        {
                get { return (ProtocolLayout)BaseGet(Name); }
        }
        /// <summary>
        /// Returns Count - 1 after adding, the position of the last element. Example: with two
        /// layouts already present, Add returns 2.
        /// </summary>
        public int Add(ProtocolLayout pcl)
        {
            BaseAdd(pcl);
            return this.Count - 1;
        }
        public void RemoveAt(int index)
        {
            // Out-of-range indexes are ignored rather than passed to BaseRemoveAt. Example: with
            // three layouts, RemoveAt(3) and RemoveAt(-1) both do nothing.
            if (index < 0 || index >= this.Count) return;
            BaseRemoveAt(index);
        }
        public bool ContainsKey(string Name)
        {
            return (this[Name] == null) ? false : true;
        }
    }

    public class ProtocolLayout : ConfigurationElement
    {
        public ProtocolLayout() { }
        /// <summary>
        /// Builds a layout in code. The description is wrapped in a CDataElement so it is written
        /// as CDATA, the layout starts enabled, and its columns start as a fresh empty collection.
        /// </summary>
        public ProtocolLayout(string key, string description)
        {
            this.Key = key;
            this.Description = new CDataElement(description);
            this.Enabled = true;
            this.Columns =  new ProtocolColumnCollection();
        }
        [ConfigurationProperty("key", DefaultValue="protocollayout1", IsRequired=true, IsKey=true)]
        public string Key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }
        [ConfigurationProperty("enabled", DefaultValue="true", IsRequired=false)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }
        // Description
        [ConfigurationProperty("description", IsRequired=false)]
        public CDataElement Description
        {
            get { return (CDataElement)this["description"]; }
            set { this["description"] = value; }
        }
        // Columns
        [ConfigurationProperty("columns", IsDefaultCollection=false)]
        public ProtocolColumnCollection Columns
        {
            get { return (ProtocolColumnCollection)this["columns"]; }
            set { this["columns"] = value; }
        }
    }

    public class ProtocolColumnCollection : ConfigurationElementCollection
    {
        public ProtocolColumnCollection() { }
        protected override ConfigurationElement CreateNewElement()
        {
            return new ProtocolColumnElement();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((ProtocolColumnElement)element).Key;
        }
        new public int Count { get { return base.Count; } }
        new public void Clear() { base.BaseClear(); }
        public ProtocolColumnElement this[int index]
        {
            get { return (ProtocolColumnElement)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null) BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }
        new public ProtocolColumnElement this[string Name]
        {
            get { return (ProtocolColumnElement)BaseGet(Name); }
            // Replaces by key: any column keyed Name is removed and value is appended at the end,
            // so the column changes position. It is stored under value's own Key, which need not
            // equal Name. Example: with columns [a, b, c], setting this["a"] to a new column keyed
            // a gives [b, c, a].
            set
            {
                if (BaseGet(Name) != null) BaseRemove(Name);
                BaseAdd(value);
            }
        }
    }

    /// <summary>
    /// Only the key attribute is mapped, so a descriptor carries nothing but its name.
    /// </summary>
    public class ProtocolDescriptor : ConfigurationElement
    {
        public ProtocolDescriptor() { }
        [ConfigurationProperty("key", IsRequired=true, IsKey=true)]
        public string Key
        { get { return (string)this["key"]; } }
    }

    /// <summary>
    /// Only the key attribute is mapped; any other column attributes in the file are not exposed
    /// here.
    /// </summary>
    public class ProtocolColumnElement : ConfigurationElement
    {
        public ProtocolColumnElement() { }
        [ConfigurationProperty("key", IsRequired=true, IsKey=true)]
        public string Key
        { get { return (string)this["key"]; } }
    }
}
