using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials a web browser's form filler holds.
    /// </summary>
    [Serializable]
    public class WebFormFillerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public WebFormFillerCredentialResolverConnectionTypeDescriptor()
        {
            this.CredentialType = CredentialResolverConnectionType.WebFormFiller;
        }
    }
}
