using System;
using System.Collections.Generic;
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
        private static readonly Dictionary<Type, XmlSerializer> Serializers = new Dictionary<Type, XmlSerializer>();
        private static EventHandler beforeSaveAllOptionExtension;
        #endregion

        #region Properties
        public static OptionEncryption OptionEncryption { get; private set; } = new OptionEncryption();

        public static OptionExtension OptionExtension { get; private set; } = new OptionExtension();

        public static IOption Options { get; private set; } = new Option();

        public static bool DisableExecuteTypingMacroBalloon => Options.DisableExecuteTypingMacroBalloon;

        public static OptionSensitive OptionSensitive { get; private set; } = new OptionSensitive();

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

        public static void LoadOptions()
        {
            Options = Load<Option>(FileService.CurrentOptionFileName);
            OptionEncryption = Load<OptionEncryption>(OptionEncryptionFileName);
            OptionExtension = Load<OptionExtension>(OptionExtensionFileName);
            OptionSensitive = Load<OptionSensitive>(OptionSensitiveFileName);
            OptionSensitive.InitializeOptionsSensitive();
            OptionSensitive.IsLoaded = true;
            OptionsLoaded = true;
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

        public static void SaveOptionsSensitive()
        {
            Save(OptionSensitive, OptionSensitiveFileName);
        }

        /// <summary>
        /// A serializer made at run time: the option classes name a pre-generated serializer assembly
        /// (XmlSerializerAssembly) that the program doesn't ship, and a serializer with overrides doesn't look for it.
        /// </summary>
        private static XmlSerializer GetSerializer(Type type)
        {
            lock (Serializers)
            {
                if (!Serializers.TryGetValue(type, out var serializer))
                {
                    serializer = new XmlSerializer(type, new XmlAttributeOverrides());
                    Serializers[type] = serializer;
                }

                return serializer;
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
                return (T)GetSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static void Save<T>(T value, string fileName)
        {
            var temporaryFileName = fileName + ".tmp";
            using (var stream = File.Create(temporaryFileName))
            {
                GetSerializer(typeof(T)).Serialize(stream, value);
            }

            File.Copy(temporaryFileName, fileName, true);
            File.Delete(temporaryFileName);
        }
        #endregion
    }
}
