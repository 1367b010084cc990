/*
 * Holds four user options and reads or writes them as XML in a file inside the "HeadBanger"
 * storage container. Load returns a new Settings deserialized from that file, or this instance
 * unchanged when there is no device or no file. Save serializes this instance to the same kind of
 * path. Both methods open the container first and dispose of it once the file work is done.
 */
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace HeadBanger
{
    /// <summary>
    /// Class for holding game settings
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// These defaults are what callers keep when Load finds no device or no file, because Load
        /// then returns this instance.
        /// </summary>
        public bool GuitarMode = false;
        public bool Rumble = true;
        public bool AntiAlias = true;
        public bool FullScreen = true;

        /// <summary>
        /// Loads Settings
        /// </summary>
        /// <param name="device"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public Settings Load(StorageDevice device, string path)
        {
            // With no storage device, the current values are kept as they are.
            if (device == null)
                return this;

            Stream stream = null;
            StorageContainer container = device.OpenContainer("HeadBanger");

            try
            {
                // Opens saved file for settings
                stream = File.OpenRead(Path.Combine(container.Path, path));
            }
            catch (FileNotFoundException)
            {
                // A missing file is not an error: the container is closed and the current values
                // are returned.
                container.Dispose();
                return this;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            try
            {
                // The loaded values come back as a new object, so callers must use the return
                // value because this instance is not changed.
                return (Settings)serializer.Deserialize(stream);
            }
            finally
            {
                // The finally block closes the file and the container even if Deserialize throws.
                stream.Close();
                container.Dispose();
            }
        }

        /// <summary>
        /// Saves Settings
        /// </summary>
        /// <param name="device"></param>
        /// <param name="path"></param>
        public void Save(StorageDevice device, string path)
        {
            if (device == null)
                return;

            StorageContainer container = device.OpenContainer("HeadBanger");

            try
            {
                // File.Create overwrites an existing file, so each save replaces the previous one.
                using (Stream stream = File.Create(Path.Combine(container.Path, path)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    serializer.Serialize(stream, this);
                }
            }
            finally
            {
                container.Dispose();
            }
        }
    }
}
