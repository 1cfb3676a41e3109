// Stand-in for EasyStorage, a third-party XNA storage library that no registry serves. The
// storage device is a folder on disk under the user's local application data, named by the
// SharedSaveDevice argument; Save and Load run the caller's action on a writer or reader of the
// named file there, and a missing file is not a failure.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum SaveDeviceEventResponse
    {
        Prompt,
        Ignore,
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response = SaveDeviceEventResponse.Prompt;
    }

    public interface ISaveDevice
    {
        bool HasValidStorageDevice { get; }

        void PromptForDevice();

        void Save(string fileName, Action<StreamWriter> saveAction);

        void Load(string fileName, Action<StreamReader> loadAction);
    }

    public class SharedSaveDevice : GameComponent, ISaveDevice
    {
        private readonly string folderName;
        private string folder;

        public event EventHandler DeviceSelected;
#pragma warning disable CS0067 // a folder can be neither cancelled nor pulled out
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
#pragma warning restore CS0067

        public SharedSaveDevice(string storageName)
            : base(null)
        {
            folderName = storageName;
        }

        public bool HasValidStorageDevice
        {
            get { return folder != null; }
        }

        /// <summary>
        /// Picks the folder at once and raises DeviceSelected.
        /// </summary>
        public void PromptForDevice()
        {
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create), folderName);
            Directory.CreateDirectory(folder);
            if (DeviceSelected != null)
            {
                DeviceSelected(this, EventArgs.Empty);
            }
        }

        public void Save(string fileName, Action<StreamWriter> saveAction)
        {
            using (FileStream file = File.Create(Path.Combine(folder, fileName)))
            {
                saveAction(new StreamWriter(file));
            }
        }

        public void Load(string fileName, Action<StreamReader> loadAction)
        {
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
            {
                return;
            }
            using (FileStream file = File.OpenRead(path))
            {
                loadAction(new StreamReader(file));
            }
        }
    }
}
