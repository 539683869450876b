namespace Daldevel.RemoteDesktopManager
{
    public enum RegistrationError
    {
        None,
        NoSerial,
        InvalidSerial,
    }
}
