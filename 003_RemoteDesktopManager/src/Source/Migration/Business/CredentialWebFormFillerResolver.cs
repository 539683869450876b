#if UNIX
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialWebFormFillerResolver : CredentialResolver
    {
        public CredentialWebFormFillerResolver(WebFormFillerCredentialResolverConnectionTypeDescriptor descriptor, WebBrowserApplication application, CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Command)
        {
            this.Descriptor = descriptor;
            this.Application = application;
        }

        public WebBrowserApplication Application { get; private set; }

        public WebFormFillerCredentialResolverConnectionTypeDescriptor Descriptor { get; private set; }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            Kernel.UIService.ShowErrorMessage(MsgResources.CredentialRedirectionNotSupportedOnThisPlatform, MsgResources.CredentialRedirectionNotSupportedOnThisPlatform_detailedInfo);
            return false;
        }
    }
}

#endif
