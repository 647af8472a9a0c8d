// Stand-in for EasyStorage's SharedSaveDevice (the console's storage-device picker): a folder on this
// machine, chosen by the AO2_SAVE_DIR setting, holding <folder>/<container>/<file>.
using System;
using System.IO;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public class SharedSaveDevice
    {
        string folder;

        public event EventHandler DeviceSelected;

        public bool IsReady { get; private set; }

        /// <summary>Selects AO2_SAVE_DIR (default $XDG_DATA_HOME/AO2 or ~/.local/share/AO2), creates it and raises DeviceSelected.</summary>
        public void PromptForDevice()
        {
            folder = Environment.GetEnvironmentVariable("AO2_SAVE_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (string.IsNullOrEmpty(data))
                {
                    data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
                }
                folder = Path.Combine(data, "AO2");
            }
            Directory.CreateDirectory(folder);
            IsReady = true;
            // DeviceSelected is raised here, before PromptForDevice returns and with no selector
            // shown, whereas EasyStorage first lets the player choose a device in the console's
            // storage selector.
            DeviceSelected?.Invoke(this, EventArgs.Empty);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(Path.Combine(folder, containerName, fileName));
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(Path.Combine(folder, containerName));
            using (FileStream stream = File.Create(Path.Combine(folder, containerName, fileName)))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folder, containerName, fileName)))
            {
                loadAction(stream);
            }
        }
    }
}
