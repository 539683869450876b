/*
 * Wraps a plug-in VPN add-on so the rest of the application can treat it like the built-in
 * descriptors. Name, SVG name, images, credential support and the application subtype all come
 * from the wrapped IVPNAddOn. Opener creation goes to the kernel factory, which receives this
 * descriptor. The getters never call the add-on through its interface: they look up an instance
 * method by name on the add-on's runtime type and invoke it with the connection's add-on
 * Properties. The setters call SetDomain, SetPassword or SetUserName on the interface and store
 * the result back into those Properties, so the add-on alone decides how credentials are encoded
 * there.
 */
using System;
using System.Reflection;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class AddOnVPNTypeDescriptor : VPNTypeDescriptor, IAddOnOptionalInfo
    {
        /// <summary>
        /// The base constructor gets no image name; the SVG name is copied from the add-on two
        /// lines later.
        /// </summary>
        public AddOnVPNTypeDescriptor(IVPNAddOn vpnAddOn) : base(vpnAddOn.Name, null)
        {
            AddOn = vpnAddOn;
            IsAddOn = true;
            SvgName = vpnAddOn.SvgName;
        }

        /// <summary>
        /// The private setter is used only by the constructor, and every other member reaches the
        /// add-on through this reference.
        /// </summary>
        public IVPNAddOn AddOn { get; private set; }

        public Guid AddOnID => AddOn.AddOnID;
        public override VPNApplication Application => VPNApplication.AddOn;
        /// <summary>
        /// Application is AddOn for every add-on descriptor, so this string of the add-on's ID is
        /// what tells one add-on VPN from another.
        /// </summary>
        public override string ApplicationSubType => AddOn.AddOnID.ToString();
        public override Daldevel.Drawing.Image DefaultLargeImage => AddOn.LargeImage;
        public override Daldevel.Drawing.Image DefaultSmallImage => AddOn.SmallImage;
        /// <summary>
        /// These forward to the overridden defaults, so both property pairs end at the add-on's own
        /// images.
        /// </summary>
        public Daldevel.Drawing.Image LargeImage => DefaultLargeImage;
        public Daldevel.Drawing.Image SmallImage => DefaultSmallImage;
        /// <summary>
        /// False when no add-on is set; otherwise it is whatever the add-on reports.
        /// </summary>
        public override bool SupportCredentials => AddOn != null && AddOn.SupportCredentials;

        public override Business.VPNOpeners.VPNOpener CreateOpener()
        {
            return RemoteDesktopManager.Kernel.VPNOpenerFactory.OpenerForAddOnVPNTypeDescriptor(this);
        }

        public override string GetDomain(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var vpnConnection = connection.VPN;
            // The as cast gives null for an add-on that implements IVPNAddOn without deriving from
            // BaseVPNAddOn, and the getter then returns null without reading anything.
            var vpnAddOn = AddOn as BaseVPNAddOn;
            if (vpnConnection == null || vpnAddOn == null)
            {
                return null;
            }
            // Invokes the add-on's instance method named GetDomain, whether public or not, with
            // the stored add-on Properties.
            return GetMethodValue(vpnConnection, vpnAddOn, "GetDomain");
        }

        public override string GetHost(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var vpnConnection = connection.VPN;
            var vpnAddOn = AddOn as BaseVPNAddOn;
            if (vpnConnection == null || vpnAddOn == null)
            {
                return null;
            }
            return GetMethodValue(vpnConnection, vpnAddOn, "GetHost");
        }

        public override string GetPassword(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var vpnConnection = connection.VPN;
            var vpnAddOn = AddOn as BaseVPNAddOn;
            if (vpnAddOn == null)
            {
                return null;
            }
            return GetMethodValue(vpnConnection, vpnAddOn, "GetPassword");
        }

        public override string GetUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var vpnConnection = connection.VPN;
            var vpnAddOn = AddOn as BaseVPNAddOn;
            if (vpnAddOn == null)
            {
                return null;
            }
            return GetMethodValue(vpnConnection, vpnAddOn, "GetUserName");
        }

        public bool IsApplicationInstallationPath(string name)
        {
            var addOn = AddOn as IAddOnOptionalInfo;
            // If the add-on supplies its own optional info, the check is delegated to it.
            // Otherwise the given name is compared with this descriptor's Name.
            return addOn == null ? Name == name : addOn.IsApplicationInstallationPath(name);
        }

        public override void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }
            var vpnConnection = connection.VPN;

            if (AddOn == null)
            {
                return;
            }

            // The add-on receives the current Properties and returns the value to store, which
            // replaces the old one. This descriptor never edits Properties itself.
            vpnConnection.AddOn.Properties = AddOn.SetDomain(vpnConnection.AddOn.Properties, domain);
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }
            var vpnConnection = connection.VPN;

            if (AddOn == null)
            {
                return;
            }

            vpnConnection.AddOn.Properties = AddOn.SetPassword(vpnConnection.AddOn.Properties, password);
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }
            var vpnConnection = connection.VPN;

            if (AddOn == null)
            {
                return;
            }

            vpnConnection.AddOn.Properties = AddOn.SetUserName(vpnConnection.AddOn.Properties, userName);
        }

        private string GetMethodValue(VPNConnection vpnConnection, BaseVPNAddOn vpnAddOn2, string method)
        {
            // The lookup is by name only. GetMethod throws AmbiguousMatchException if more than
            // one instance method shares that name.
            var method2 = vpnAddOn2.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A missing method and a non-string result both give null; for example, a method
            // returning an int becomes null through the as cast. An exception thrown inside the
            // add-on method arrives wrapped in TargetInvocationException.
            return method2 == null ? null : method2.Invoke(vpnAddOn2, new object[] { vpnConnection.AddOn.Properties }) as string;
        }
    }
}
