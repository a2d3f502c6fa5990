/*
 * Maps a configuration section with a list of keyboard layouts under "keyboardLayout". Each layout
 * is identified by its "device" attribute. It carries a map string, three boolean flags and a
 * nested list of keys, and each key pairs a "number" with a "code". Lookup goes two levels: first
 * a layout by device string, then a key by number string within that layout's own list, and each
 * string lookup yields null when nothing matches. Settings.KeyboardLayout reads this section from
 * "keyboardLayoutSettings" through a freshly opened configuration.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace lordaTia
{
    public class KeyboardLayoutSection : ConfigurationSection
    {
        /// <summary>
        /// The Settings for the scanner
        /// </summary>
        [ConfigurationProperty("keyboardLayout", IsDefaultCollection = false)]
        public KeyboardLayoutCollection Layouts
        {
            get { return (KeyboardLayoutCollection)this["keyboardLayout"]; }
        }
    }

    public class KeyboardLayoutCollection : ConfigurationElementCollection
    {

        protected override ConfigurationElement CreateNewElement()
        {
            return new KeyboardLayout();
        }
        /// <summary>
        /// Return the HashKey of the object.
        /// Used by the IEnumerable methods.
        /// </summary>
        /// <param name="element">Object being tested.</param>
        /// <returns>Return the key of the element</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Layouts are keyed by the device text, so the string indexer finds a layout only when
            // its "device" attribute matches exactly.
            return ((KeyboardLayout)element).Device;
        }
        new public int Count
        {
            // This returns the base count unchanged; it counts the layout elements in this one
            // section.
            get { return base.Count; }
        }

        public KeyboardLayout this[int index]
        {
            get
            {
                return (KeyboardLayout)BaseGet(index);
            }
            set
            {
                // As in the other collections, the setter removes an existing element at the index
                // before inserting the new one there, so the element count stays the same.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                this.BaseAdd(index, value);
            }
        }

        new public KeyboardLayout this[string Name]
        {
            // This yields null when no layout has this device string, so callers must check before
            // reading Map or Keys.
            get { return (KeyboardLayout)BaseGet(Name); }
        }
    }

    public class KeyboardLayout : ConfigurationElement
    {
        [ConfigurationProperty("device", DefaultValue = "0000",
            IsRequired = true, IsKey = true)]
        public string Device
        {
            get { return (string)this["device"]; }
        }

        /// <summary>
        /// Map is kept as a string with default "2", so any numeric meaning is left to the code
        /// that reads it.
        /// </summary>
        [ConfigurationProperty("map", DefaultValue = "2", IsRequired = true)]
        public string Map
        {
            get { return (string)this["map"]; }
        }

        /// <summary>
        /// The configuration system converts the string default "true" to a bool, so a layout
        /// without an "enabled" attribute counts as enabled.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = "true",
            IsRequired = false)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
        }

        /// <summary>
        /// Both confirmation flags default to false when their attributes are left out.
        /// </summary>
        [ConfigurationProperty("confirm_values", DefaultValue = "false", IsRequired = false)]
        public bool Confirm_values
        {
            get { return (bool)this["confirm_values"]; }
        }

        [ConfigurationProperty("confirm_keys", DefaultValue = "false", IsRequired = false)]
        public bool Confirm_keys
        {
            get { return (bool)this["confirm_keys"]; }
        }

        [ConfigurationProperty("keys", IsDefaultCollection = false)]
        public KeyboardLayoutKeyCollection Keys
        {
            // Every layout owns a separate key list, so the same key number can appear under
            // different devices.
            get { return (KeyboardLayoutKeyCollection)this["keys"]; }
        }
    }

    public class KeyboardLayoutKeyCollection : ConfigurationElementCollection
    {

        protected override ConfigurationElement CreateNewElement()
        {
            return new KeyboardLayoutKey();
        }
        /// <summary>
        /// Return the HashKey of the object.
        /// Used by the IEnumerable methods.
        /// </summary>
        /// <param name="element">Object being tested.</param>
        /// <returns>Return the key of the element</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Keys are matched by the number text, so "1" and "01" are different keys.
            return ((KeyboardLayoutKey)element).Number;
        }
        new public int Count
        {
            get { return base.Count; }
        }

        public KeyboardLayoutKey this[int index]
        {
            get
            {
                return (KeyboardLayoutKey)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                this.BaseAdd(index, value);
            }
        }

        new public KeyboardLayoutKey this[string Name]
        {
            // This yields null when the layout has no key with this number.
            get { return (KeyboardLayoutKey)BaseGet(Name); }
        }
    }

    public class KeyboardLayoutKey : ConfigurationElement
    {
        [ConfigurationProperty("number", IsRequired = true, IsKey = true)]
        public string Number
        {
            get { return (string)this["number"]; }
        }

        /// <summary>
        /// Code is required, so a key entry without a "code" attribute stops the section from
        /// loading.
        /// </summary>
        [ConfigurationProperty("code", IsRequired = true)]
        public string Code
        {
            get { return (string)this["code"]; }
        }
    }
}
