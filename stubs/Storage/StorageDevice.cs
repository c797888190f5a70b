// Replacement for XNA's Microsoft.Xna.Framework.Storage: a storage device is a folder on this machine
// (environment variable ALREVAN_STORAGE_DIR, default ~/.local/share/AlreVan), a container is a subfolder,
// files are real FileStreams. The device selector and container opening complete at once.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string folder;

        private StorageDevice(string folder)
        {
            this.folder = folder;
        }

        public bool IsConnected
        {
            get { return Directory.Exists(folder); }
        }

        /// <summary>Selects this machine's storage folder; the callback runs before this returns.</summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string folder = Environment.GetEnvironmentVariable("ALREVAN_STORAGE_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AlreVan");
            Directory.CreateDirectory(folder);
            return StorageResult.Completed(new StorageDevice(folder), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StorageResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(folder, displayName);
            Directory.CreateDirectory(path);
            return StorageResult.Completed(new StorageContainer(path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StorageResult)result).Value;
        }

        private sealed class StorageResult : IAsyncResult
        {
            public static StorageResult Completed(object value, AsyncCallback callback, object state)
            {
                StorageResult result = new StorageResult { Value = value, AsyncState = state };
                callback?.Invoke(result);
                return result;
            }

            public object Value { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        /// <summary>A FileStream; FileMode.Open throws FileNotFoundException when the file is absent.</summary>
        public Stream OpenFile(string file, FileMode mode)
        {
            return new FileStream(PathOf(file), mode);
        }

        /// <summary>A FileStream on a new or emptied file.</summary>
        public Stream CreateFile(string file)
        {
            return new FileStream(PathOf(file), FileMode.Create);
        }

        public void Dispose()
        {
        }

        /// <summary>A file name with a path separator is not valid in a container.</summary>
        private string PathOf(string file)
        {
            if (string.IsNullOrEmpty(file) || file.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Not a valid file name: " + file, nameof(file));
            return Path.Combine(folder, file);
        }
    }
}
