/*
 * Copies the edited username, domain and password back into the shared CredentialInfo, then hides
 * the dialog without giving a response code.
 */
using System;

namespace Client.Windows
{
    public partial class ContactCredentialsWindow
    {
        //Public Methods
        public void OnOk(object sender, EventArgs args)
        {
            this.credentialInfo.UserName = txtUsername.Text;
            this.credentialInfo.Domain = txtDomain.Text;
            this.credentialInfo.Password = txtPassword.Password;
            Hide();
        }
    }
}
