/*
 * Maps a configuration section that holds three key/value lists under the "base", "send" and
 * "view" elements, each read through the same collection and element types. Each list keys its
 * entries by their "key" attribute, so lookup by name goes through that key and yields null when
 * it is absent. Settings.Base reads this section from "baseSettings" of the configuration file
 * that Settings.Config opens.
 */
using System;
using System.Configuration;

namespace lordaTia
{
    public class BaseSection : ConfigurationSection
    {
        /// <summary>
        /// The Settings for the scanner
        /// </summary>
        [ConfigurationProperty("base", IsDefaultCollection = false)]
        public BaseSettingCollection Base
        {
            // Each of the three properties gives back its own collection instance, so a key in
            // "base" is not seen by a lookup in "send" or "view".
            get { return (BaseSettingCollection)this["base"]; }
        }

        /// <summary>
        /// The Settings for the scanner
        /// </summary>
        [ConfigurationProperty("send", IsDefaultCollection = false)]
        public BaseSettingCollection Send
        {
            get { return (BaseSettingCollection)this["send"]; }
        }

        /// <summary>
        /// The Settings for the scanner
        /// </summary>
        [ConfigurationProperty("view", IsDefaultCollection = false)]
        public BaseSettingCollection View
        {
            get { return (BaseSettingCollection)this["view"]; }
        }

    }

    public class BaseSettingCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new BaseSetting();
        }
        /// <summary>
        /// Return the HashKey of the object.
        /// Used by the IEnumerable methods.
        /// </summary>
        /// <param name="element">Object being tested.</param>
        /// <returns>Return the key of the element</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key string is what BaseGet(Name) matches in the string indexer, so lookups
            // compare against the "key" attribute text exactly as written.
            return ((BaseSetting)element).Key;
        }

        public BaseSetting this[int index]
        {
            get
            {
                return (BaseSetting)BaseGet(index);
            }
            set
            {
                // A setter first removes any element at the index and then inserts the new one at
                // that same position, so the rest of the list keeps its order.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                this.BaseAdd(index, value);
            }
        }

        new public BaseSetting this[string Name]
        {
            // This hides the base string indexer; BaseGet returns null when no element carries
            // that key.
            get { return (BaseSetting)BaseGet(Name); }
        }

        public bool ContainsKey(string Name)
        {
            bool result = false;

            // ContainsKey depends on the indexer returning null for an absent key rather than
            // throwing.
            if (null != this[Name])
                result = true;

            return result;
        }
    }

    public class BaseSetting : ConfigurationElement
    {
        /// <summary>
        /// The key is required, so a configuration entry without a "key" attribute fails when the
        /// section is loaded.
        /// </summary>
        [ConfigurationProperty("key", IsRequired = true, IsKey = true)]
        public string Key
        {
            get { return (string)this["key"]; }
        }

        [ConfigurationProperty("value", DefaultValue = "", IsRequired = false)]
        public string Value
        {
            // An omitted "value" attribute yields the empty string from DefaultValue, not null.
            get { return (string)this["value"]; }
        }
    }
}
