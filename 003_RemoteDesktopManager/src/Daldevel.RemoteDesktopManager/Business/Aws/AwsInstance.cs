namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsInstance
    {
    }
}
