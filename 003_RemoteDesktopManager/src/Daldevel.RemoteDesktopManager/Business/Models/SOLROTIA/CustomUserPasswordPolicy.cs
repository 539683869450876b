namespace Daldevel.RemoteDesktopManager.Business.Models.SOLROTIA
{
    public class CustomUserPasswordPolicy
    {
    }
}
