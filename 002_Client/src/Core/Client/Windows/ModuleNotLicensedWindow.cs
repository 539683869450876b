/*
 * Tells the user that a product module is not licensed and offers license management or help for
 * it. The constructor stores the product type and builds the warning from RegistrationManager's
 * message followed by a request for a valid license. It shows the manage button only when the app
 * is not offline and the user has the ManageUsers right. OnManageLicenses hands license management
 * to ThreadManager and closes the dialog with Ok, while OnHelp opens a help page chosen by
 * ProductType.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using ProductLicense = Daldevel.RemoteDesktopManager.Business.ProductLicense;
using Validate = Daldevel.RemoteDesktopManager.Managers.ImageResources;

namespace Client.Windows
{
	public class ModuleNotLicensedWindow : BaseModalDialog
	{
#pragma warning disable CS0649
		[Gtk.Builder.Object] Gtk.Label lblModuleIntegrationNotLicensed;
		[Gtk.Builder.Object] Gtk.Image imgInvalidLicense;
		[Gtk.Builder.Object] Gtk.Button butManageLicenses;
#pragma warning restore CS0649

		public ModuleNotLicensedWindow(ProductLicense.ProductTypes productType) :
			this(productType, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/ModuleNotLicensedWindow.cs"))
		{
		}

		private ModuleNotLicensedWindow(ProductLicense.ProductTypes productType, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			ProductType = productType;

			// Validate is the alias declared above for ImageResources.
			imgInvalidLicense.Pixbuf = Validate.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Dark).ToPixbuf();
			lblModuleIntegrationNotLicensed.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductType) + " " + MsgResources.PleaseEnterValidLicense;
			// Hidden when offline or when the user lacks the ManageUsers right, so
			// OnManageLicenses can only run when both conditions pass.
			butManageLicenses.Visible = !OfflineManager.IsOffline && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageUsers);
		}

		ProductLicense.ProductTypes ProductType { get; set; }

		void OnManageLicenses(object sender, EventArgs args)
		{
			// ManageLicenses is pushed to ThreadManager rather than called here, and the dialog
			// then responds Ok and hides.
			ThreadManager.Push(() =>
				{
					ActionManager.ManageLicenses(true);
				}, 100);

			Respond(Gtk.ResponseType.Ok);
			Hide();
		}

		void OnHelp(object sender, EventArgs args)
		{
			// Only Gateway, Proxy and Populate have a page; any other product type makes the help
			// button do nothing.
			switch (ProductType)
			{
				case ProductLicense.ProductTypes.Gateway:
					Kernel.WebBrowserService.OpenBrowser("https://help.example/redirection/e08f6c83-9825-4e5e-90b8-8975511f093e");
					break;
				case ProductLicense.ProductTypes.Proxy:
					Kernel.WebBrowserService.OpenBrowser("https://help.example/redirection/baed4c79-ac9c-4e8f-a4a7-66c8e1a1d58d");
					break;
				case ProductLicense.ProductTypes.Populate:
					Kernel.WebBrowserService.OpenBrowser("https://help.example/redirection/389c9751-0e14-490a-ad71-d6d7f4607a64");
					break;
			}
		}
	}
}
