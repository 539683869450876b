// Stand-in for Daldevel.Server (PAM data objects): a privileged-account checkout, known by its id, with the account, the user and its state.
using System;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.Server.Pam.Dto
{
    public class PamCheckout
    {
        public string CredentialName { get; set; }

        public Guid ID { get; set; }

        public CheckoutStatus Status { get; set; }

        public string UserName { get; set; }
    }
}
