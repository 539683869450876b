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
            this.Name = "Web browser form filler";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialWebFormFiller";
            this.CredentialType = CredentialResolverConnectionType.WebFormFiller;
        }
    }
}
