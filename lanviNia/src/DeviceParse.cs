/*
 * Turns one received text line into an array of items. ParseData splits the line on spaces, and
 * ParseWI reads each word's leading digits as a numeric id. For recognised ids, the value fields
 * are cut from fixed character offsets of the whole line. DeviceType maps a four-character type
 * code to a display name from settings.
 */
using System;
using System.Collections;
using lordaTia;

namespace lanviNia
{
    public class DeviceParse
    {

        public DeviceParse()
        {

        }

        #region Message Parser

        /// <summary>
        /// Reads the first two digits and widens the id for known prefixes: 31 widens to three
        /// digits, and 40 and 50 widen to four. For example, "3141" gives 314 and "4001" gives
        /// 4001. A two-character word "31" makes Substring throw, which is caught and logged, so 31
        /// is returned.
        /// </summary>
        public static int ParseWI(string s)
        {
            int wi = -1;
            int parsed = -1;
            try
            {
                // Words shorter than two characters, including the empty words between consecutive
                // spaces, yield -1 and are skipped by ParseData.
                if (s.Length < 2)
                {
                    return wi;
                }
                if (int.TryParse(s.Substring(0, 2), out parsed))
                {
                    wi = parsed;
                }
                if (31 == wi)
                {
                    if (int.TryParse(s.Substring(0, 3), out parsed))
                    {
                        wi = parsed;
                    }
                }
                if (40 == wi)
                {
                    if (int.TryParse(s.Substring(0, 4), out parsed))
                    {
                        wi = parsed;
                    }
                }
                if (50 == wi)
                {
                    if (int.TryParse(s.Substring(0, 4), out parsed))
                    {
                        wi = parsed;
                    }
                }
            }
            catch (Exception exp)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.L.Error("Error parsing wi from string.", exp);
                }
            }
            return wi;
        }

        /// <summary>
        /// Any failure in the lookup, such as a missing key, returns the unknown-device resource
        /// text instead of throwing.
        /// </summary>
        public static string DeviceType(string dt)
        {
            try
            {
                return Settings.Device.Devices[dt].Name.Text;
            }
            catch
            {
            }
            return Properties.Resources.DEVICE_UNKNOWN;
        }

        public static WIItem[] ParseData(string s)
        {
            ArrayList items = new ArrayList();
            string[] words = s.Split(' ');
            foreach (string word in words)
            {
                int wi = ParseWI(word.Trim());
                if (wi != -1)
                {
                    WIItem item = new WIItem(wi);
                    object[] value = null;
                    // Every item gets unit "00" except id 31, which takes its unit from characters
                    // 4–5 of the line.
                    string unit = "00";
                    switch (item.Id)
                    {
                        // The array holds the type name, the four-character code at offset 7 and
                        // the four characters at offset 11. DeviceItem reads these as indexes 0, 1
                        // and 2 for DeviceName, DeviceType and SoftwareVersion.
                        case 13:
                            {
                                value = new object[] {
                                    DeviceType(s.Substring(7,4)),
                                    s.Substring(7,4),
                                    s.Substring(11, 4)
                                };
                                break;
                            }
                        // This case holds six characters from offset 7 and two from offset 13, so
                        // it also needs a line of at least 15 characters.
                        case 14:
                            {
                                value = new object[] { 
									s.Substring(7, 6),
									s.Substring(13, 2)
									
                                };
                                break;
                            }
                        case 12:
                        case 15:
                        case 22:
                        case 40:
                        case 51:
                        case 53:
                        case 54:
                        case 314:
                        case 315:
                        case 4001:
                        case 4002:
                        case 4003:
                        case 5000:
                        case 5001:
                            {
                                // The value fields below are cut from the whole line s, not from
                                // the word, so every item of one line reads the same offsets;
                                // a line shorter than 15 characters throws.
                                value = new object[] { s.Substring(7, 8) };
                                break;
                            }
                        case 31:
                            {
                                unit = s.Substring(4, 2);
                                value = new object[] { s.Substring(7, 8) };
                                break;
                            }

                    }
                    // Ids that match no case are still added, but with a null Value.
                    item.Value = value;
                    item.Unit = unit;
                    items.Add(item);
                }
            }
            // The typed array is empty when no word produced an id.
            return (WIItem[])items.ToArray(typeof( WIItem ));
        }
        #endregion
    }
}
