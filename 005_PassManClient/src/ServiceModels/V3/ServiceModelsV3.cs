/*
 * Credential and group models that add per-user and per-application field maps from string keys to
 * byte arrays, with the group nesting groups and credentials of these types.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PassMan.Client.ServiceModels.V3
{
    public class SCredentialV3 : CredentialServiceModel
    {
        public Dictionary<string, byte[]> CustomUserFields;

        public Dictionary<string, byte[]> CustomApplicationFields;

        public bool HasModifyEntriesAccess;

        public bool HasViewEntryContentsAccess;

        public SCredentialV3()
        {
            CustomUserFields = new Dictionary<string, byte[]>();
            CustomApplicationFields = new Dictionary<string, byte[]>();
        }
    }

    public class SCredentialGroupV3 : CredentialGroupServiceModel
    {
        public Dictionary<string, byte[]> CustomUserFields;

        public Dictionary<string, byte[]> CustomApplicationFields;

        /// <summary>
        /// These hide the base members through new, so code reading through a base-type reference
        /// gets the base members instead; neither list is created here, so both stay null until
        /// assigned.
        /// </summary>
        public new List<SCredentialGroupV3> Children;
        public new List<SCredentialV3> Credentials;

        public SCredentialGroupV3()
        {
            CustomUserFields = new Dictionary<string, byte[]>();
            CustomApplicationFields = new Dictionary<string, byte[]>();
        }

    }
}
