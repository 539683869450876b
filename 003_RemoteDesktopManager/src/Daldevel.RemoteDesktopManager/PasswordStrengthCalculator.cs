namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordStrengthCalculator
    {
        zxcvbn
    }
}
