using System;
using System.IO;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Keeps the options in XML files under the configuration folder: the options, the sensitive options
    /// (the data sources) and the option extension (what the windows remember).
    /// </summary>
    public static class OptionService
    {
        #region Members
        private static EventHandler beforeSaveAllOptionExtension;
        #endregion

        #region Properties
        public static OptionEncryption OptionEncryption { get; private set; } = new OptionEncryption();

        public static OptionExtension OptionExtension { get; private set; } = new OptionExtension();

        public static IOption Options { get; private set; } = new Option();

        public static bool DisableExecuteTypingMacroBalloon => Options.DisableExecuteTypingMacroBalloon;

        public static bool OptionsLoaded { get; set; }

        private static string OptionSensitiveFileName => Path.ChangeExtension(FileService.CurrentOptionFileName, ".sensitive.cfg");

        private static string OptionExtensionFileName => Path.ChangeExtension(FileService.CurrentOptionFileName, ".extension.cfg");

        private static string OptionEncryptionFileName => Path.ChangeExtension(FileService.CurrentOptionFileName, ".encryption.cfg");
        #endregion

        #region Methods
        public static void AddBeforeSaveAllOptionExtension(EventHandler handler)
        {
            beforeSaveAllOptionExtension += handler;
        }

        public static void BackupCurrentOptionFileName()
        {
            if (File.Exists(FileService.CurrentOptionFileName))
            {
                File.Copy(FileService.CurrentOptionFileName, FileService.CurrentOptionFileName + ".bak", true);
            }
        }

        public static void LoadDefaultOption()
        {
            Options = new Option();
        }

        public static void SaveOptionExtension()
        {
            beforeSaveAllOptionExtension?.Invoke(OptionExtension, EventArgs.Empty);
            Save(OptionExtension, OptionExtensionFileName);
        }

        public static void SaveOptions(bool forceSave = false)
        {
            if (OptionsLoaded || forceSave)
            {
                Save((Option)Options, FileService.CurrentOptionFileName);
                Save(OptionEncryption, OptionEncryptionFileName);
            }
        }

        private static T Load<T>(string fileName) where T : new()
        {
            if (!File.Exists(fileName))
            {
                return new T();
            }

            using (var stream = File.OpenRead(fileName))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static void Save<T>(T value, string fileName)
        {
            var temporaryFileName = fileName + ".tmp";
            using (var stream = File.Create(temporaryFileName))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }

            File.Copy(temporaryFileName, fileName, true);
            File.Delete(temporaryFileName);
        }
        #endregion
    }
}
