// Stand-in for Daldevel.Server (PAM enums): the states of a privileged-account checkout.
namespace Daldevel.Server.Managers.Pam.Enums
{
    public enum CheckoutStatus
    {
        CheckOutPendingApproval,
        CheckInPendingApproval,
    }
}
