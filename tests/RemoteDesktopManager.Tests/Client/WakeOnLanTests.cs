using System.Net.NetworkInformation;
using Client.Views.Connections;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class WakeOnLanTests
    {
        // The network adapter chosen from the entry's Wake-on-LAN page gives the broadcast address: the adapter's IPv4
        // address with the host bits of its mask set (the loopback adapter: 127.0.0.1/8).
        [Fact]
        public void TheAdapterChosenOnTheWakeOnLanPageGivesItsBroadcastAddress()
        {
            var entry = new Connection { Name = "Desktop", Host = "desk01", ConnectionType = ConnectionType.RDPConfigured };
            var page = new ConnectionWakeOnLanSettingsView(entry);

            Answering<SelectNetworkAdapterWindow>(window =>
            {
                var adapters = Field<Gtk.ListStore>(window, "storeAdapters");
                adapters.Foreach((model, path, iter) =>
                {
                    var found = ((NetworkInterface)model.GetValue(iter, 2)).NetworkInterfaceType == NetworkInterfaceType.Loopback;
                    if (found)
                    {
                        Field<Gtk.TreeView>(window, "tvAdapters").Selection.SelectIter(iter);
                    }

                    return found;
                });
                Field<Gtk.Button>(window, "butOk").Click();
            }, () => Call(page, "OnSelectAdapter"));
            page.Save();

            Assert.Equal("127.255.255.255", entry.WakeOnLANBroadcastIPAddress);
        }
    }
}
