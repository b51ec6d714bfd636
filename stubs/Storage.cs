// Small working replacement for Microsoft.Xna.Framework.Storage (the console's storage device),
// which MonoGame does not have. The one device is the folder StorageDevice.RootFolder; a container
// is a folder below it; files are really written and read. Only the members that the game calls.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>
        /// Where devices keep their files: the XNA_STORAGE_ROOT environment variable, else the
        /// user's local application data. Tests point it at a temporary folder.
        /// </summary>
        public static string RootFolder { get; set; } =
            Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Test_Multiplayer_Shooter");

        public bool IsConnected => true;

        /// <summary>Chooses the one device at once.</summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return StorageResult.Completed(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StorageResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(RootFolder, displayName);
            Directory.CreateDirectory(path);
            return StorageResult.Completed(new StorageContainer(path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StorageResult)result).Value;
        }

        class StorageResult : IAsyncResult
        {
            readonly ManualResetEvent done = new ManualResetEvent(true);

            public object Value { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle => done;
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;

            public static StorageResult Completed(object value, AsyncCallback callback, object state)
            {
                var result = new StorageResult { Value = value, AsyncState = state };
                callback?.Invoke(result);
                return result;
            }
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file) => File.Exists(Path.Combine(folder, file));

        public void DeleteFile(string file) => File.Delete(Path.Combine(folder, file));

        public Stream CreateFile(string file) => File.Create(Path.Combine(folder, file));

        public Stream OpenFile(string file, FileMode mode, FileAccess access) => File.Open(Path.Combine(folder, file), mode, access);

        public void Dispose()
        {
        }
    }
}
