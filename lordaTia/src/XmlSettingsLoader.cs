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
                // handles; the stream is still disposed.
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
            finally
            {
                f.Dispose();
            }
            // Returns null only after a SerializationException or IOException.
            return settings;
        }

        /// <summary>
        /// Creates or overwrites the file; an error is written to the console and thrown on to the
        /// caller.
        /// </summary>
        static public void Save(string filename, Object settings, Type type)
        {
            StreamWriter f = null;
            try
            {
                f = new StreamWriter(filename); // Open the streamwriter
                XmlSerializer ser = new XmlSerializer(type);
                ser.Serialize(f, settings);
                f.Close();
                f.Dispose();
                return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                if (f != null) f.Dispose();
                throw;
            }
        }

    }
}
