/*
 * Picks a Secret Server adapter for a credentials connection based on the configured Secret Server
 * version and exposes it as Proxy. For every listed version, the choice depends on the web URL. A
 * URL containing "sswinauthwebservice", in any case, gets the Windows-authentication reader, and
 * any other URL gets the web reader. The construction time is logged at debug level, and Dispose
 * passes on to the adapter.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecretServerReader : IDisposable
    {
        public SecretServerReader(CredentialsConnection credentialConnection)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();

            switch (Kernel.OptionService.Options.SecretServerVersion)
            {
                case Daldevel.RemoteDesktopManager.SecretServerVersion.SS_10_2:
                case Daldevel.RemoteDesktopManager.SecretServerVersion.SS_10_3:
                case Daldevel.RemoteDesktopManager.SecretServerVersion.SS_10_4:
                case Daldevel.RemoteDesktopManager.SecretServerVersion.SS_10_5:
                case Daldevel.RemoteDesktopManager.SecretServerVersion.SS_10_6:
                case Daldevel.RemoteDesktopManager.SecretServerVersion.SS_10_8_OR_GREATER:
                {
                    // ToLower makes the match case-insensitive. The cast to ISecretServerAdapter
                    // gives both branches of the conditional a common type.
                    Proxy = credentialConnection.SecretServerWebUrl.ToLower().Contains("sswinauthwebservice")
                        ? (ISecretServerAdapter) new SecretServerWinAuthReader101(credentialConnection)
                        : new SecretServerWebReader101(credentialConnection);
                }
                break;
            }


            sw.Stop();
            LogManager.LogDebug("SecretServerReader - Proxy Creation: " + sw.ElapsedMilliseconds + " milliseconds");
        }
        /// <summary>
        /// Left null when the configured version is not one of the cases listed in the constructor.
        /// </summary>
        public ISecretServerAdapter Proxy { get; set; }

        public void Dispose()
        {
            Proxy.Dispose();
        }
    }
}
