using System;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor
{
    /// <summary>
    /// The settings groups the UI loads and saves. They are kept by Settings (JSON beside the service); the add-ons
    /// and the app settings start from the UI's copy that comes with its first load request.
    /// </summary>
    public partial class RensaRixService
    {
        /// <summary>
        /// Stores the settings and answers with the group just loaded or saved.
        /// </summary>
        private void SaveSettings<T>(Command command, StatusCodes status, T settings)
        {
            Settings.Default.Save();
            Respond(command, true, status, settings);
        }

        /// <summary>
        /// The request holds the UI's add-ons and app settings, in that order; the answer holds every group.
        /// </summary>
        private void LoadAllSettings(Command command)
        {
            JArray current = JArray.Parse(command.Info);
            Settings.Default.Addons = Settings.Default.Addons ?? current[0].ToObject<Addons>();
            Settings.Default.AppSettings = Settings.Default.AppSettings ?? current[1].ToObject<AppSettings>();
            SaveSettings(command, StatusCodes.Load_All_Settings_Success, new JsonSettings[] { Settings.Default.Addons, Settings.Default.AppSettings,
                Settings.Default.VPNSettings, Settings.Default.AdvancedVPNSettings, Settings.Default.AntivirusSettings });
        }

        /// <summary>
        /// "Open on Startup": the launcher as the value "RensaRix" of the machine's Run key (which the uninstaller
        /// deletes), or no such value.
        /// </summary>
        private static void OpenOnStartup(bool open)
        {
            using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            using (RegistryKey run = localMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (open)
                {
                    run.SetValue("RensaRix", "\"" + Path.Combine(Global.AppPath, "RensaRix.exe") + "\"");
                }
                else
                {
                    run.DeleteValue("RensaRix", false);
                }
            }
        }

        /// <summary>
        /// The UI sends its kill switch, App Guard list and port with an empty key; the key pair is the service's
        /// and stays as it is.
        /// </summary>
        private void SaveAdvancedVPNSettings(Command command)
        {
            AdvancedVPNSettings settings = JsonConvert.DeserializeObject<AdvancedVPNSettings>(command.Info);
            settings.PublicKey = Settings.Default.AdvancedVPNSettings.PublicKey;
            settings.PublicKeyUpdated = Settings.Default.AdvancedVPNSettings.PublicKeyUpdated;
            Settings.Default.AdvancedVPNSettings = settings;
            SaveSettings(command, StatusCodes.Save_Advanced_VPN_Settings_Success, settings);
        }
    }
}
