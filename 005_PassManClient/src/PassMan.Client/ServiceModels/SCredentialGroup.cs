using System.Collections.Generic;

namespace PassMan.Client.ServiceModels
{
    /// <summary>
    /// A folder as the version 4 REST API of Pleasant Password Server gives it, with its sub-folders and credentials.
    /// </summary>
    public class SCredentialGroup : CredentialGroupServiceModel
    {
        public new List<SCredentialGroup> Children { get; set; } = new List<SCredentialGroup>();

        public new List<SCredential> Credentials { get; set; } = new List<SCredential>();
    }
}
