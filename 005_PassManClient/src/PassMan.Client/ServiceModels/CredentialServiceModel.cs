using System;
using System.Collections.Generic;

namespace PassMan.Client.ServiceModels
{
    /// <summary>
    /// A credential of a Pleasant Password Server, as its REST API gives it (without its password, which is read apart).
    /// </summary>
    public class CredentialServiceModel
    {
        public DateTime? Created { get; set; }

        public DateTime? Expires { get; set; }

        public Guid GroupId { get; set; }

        public Guid Id { get; set; }

        public DateTime? Modified { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public List<STag> Tags { get; set; } = new List<STag>();

        public string Url { get; set; }

        public string Username { get; set; }
    }
}
