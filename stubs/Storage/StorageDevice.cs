// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame doesn't hold: the console's
// storage device is this machine's disk, and a container is a folder of the container's name
// under the user's local application data.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device chosen through Guide.BeginShowStorageDeviceSelector.
    /// </summary>
    public class StorageDevice
    {
        /// <summary>
        /// Opens the container of that name, creating its folder where there is none.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create), titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    /// <summary>
    /// A game's folder on a storage device.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        private readonly string _path;

        internal StorageContainer(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The folder's path on this machine.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Closes the container; the folder stays.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
