/*
 * Gives the application the loaded options, their encryption, extension and sensitive parts, and
 * the load and save steps, all forwarded to OptionService. OptionsLoaded can be both read and
 * written here, and the setter changes the flag held in the service. Handlers added through
 * AddBeforeSaveAllOptionExtension are passed to the service, so their registration lasts as long
 * as the service holds them.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class OptionManager
    {
        internal static OptionEncryption OptionEncryption => OptionService.OptionEncryption;
        internal static OptionExtension OptionExtension => OptionService.OptionExtension;
        internal static IOption Options => OptionService.Options;
        internal static OptionSensitive OptionSensitive => OptionService.OptionSensitive;

        /// <summary>
        /// The setter writes the flag in OptionService itself, so setting it here changes what
        /// every other reader of OptionsLoaded sees.
        /// </summary>
        internal static bool OptionsLoaded
        {
            get { return OptionService.OptionsLoaded; }
            set { OptionService.OptionsLoaded = value; }
        }        

        internal static void BackupCurrentOptionFileName()
        {
            OptionService.BackupCurrentOptionFileName();
        }

        internal static void LoadOptions()
        {
            OptionService.LoadOptions();
        }

        internal static void SaveOptionExtension()
        {
            OptionService.SaveOptionExtension();
        }

        internal static void LoadDefaultOption()
        {
            OptionService.LoadDefaultOption();
        }

        /// <summary>
        /// forceSave defaults to false; pass true to ask the service to save even when it would
        /// otherwise skip the save.
        /// </summary>
        internal static void SaveOptions(bool forceSave = false)
        {
            OptionService.SaveOptions(forceSave);
        }

        /// <summary>
        /// The sensitive options and the extension have their own save calls, separate from
        /// SaveOptions.
        /// </summary>
        internal static void SaveOptionsSensitive()
        {
            OptionService.SaveOptionsSensitive();
        }

        /// <summary>
        /// Takes a standard EventHandler; the service decides when it is raised in the save
        /// process.
        /// </summary>
        internal static void AddBeforeSaveAllOptionExtension(EventHandler beforeSaveAllOptionExtension)
        {
            OptionService.AddBeforeSaveAllOptionExtension(beforeSaveAllOptionExtension);
        }
    }
}
