using System;
using System.Collections.Generic;

namespace PassMan.Client.ServiceModels
{
    /// <summary>
    /// A folder (credential group) of a Pleasant Password Server, with its sub-folders and credentials.
    /// </summary>
    public class CredentialGroupServiceModel
    {
        public List<CredentialGroupServiceModel> Children { get; set; } = new List<CredentialGroupServiceModel>();

        public List<CredentialServiceModel> Credentials { get; set; } = new List<CredentialServiceModel>();

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public Guid? ParentId { get; set; }
    }
}
