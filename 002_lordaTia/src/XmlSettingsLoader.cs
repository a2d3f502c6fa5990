using System;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Serialization;

namespace lordaTia
{
    public class XmlSettingsLoader
    {
        static public Object Load(string filename, Type type)
        {
            Object settings = null;

            // Opened before the try, so a missing file throws to the caller instead of returning
            // null.
            FileStream f = new FileStream(filename, FileMode.Open);
            try
            {
                XmlSerializer ser = new XmlSerializer(type);
                // A malformed document throws InvalidOperationException, which neither catch
                // handles, and the stream is then left open.
                settings = ser.Deserialize(f);
            }
            catch (SerializationException e)
            {
                Console.WriteLine(e.Message);
                settings = null;
            }
            catch (IOException ex)
            {
                Console.WriteLine(ex.Message);
                settings = null;
            }
            // Returns null only after a SerializationException or IOException.
            f.Dispose();
            return settings;
        }

        /// <summary>
        /// Creates or overwrites the file; any error is only written to the console, so callers
        /// cannot tell if the save failed.
        /// </summary>
        static public void Save(string filename, Object sArr, Type type)
        {
            try
            {
                StreamWriter f = new StreamWriter(filename); // Open the streamwriter
                XmlSerializer ser = new XmlSerializer(type);
                ser.Serialize(f, sArr);
                // If Serialize throws, Close is skipped and the file stays open.
                f.Close();
                f.Dispose();
                return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

    }
}
