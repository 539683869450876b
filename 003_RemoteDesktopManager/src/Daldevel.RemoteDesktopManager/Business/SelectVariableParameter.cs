namespace Daldevel.RemoteDesktopManager.Business
{
    public class SelectVariableParameter
    {
    }
}
