/*
 * Application tool whose Execute does nothing; the base class supplies its images.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ApplicationToolCustom : BaseApplicationTool
    {
        public override void Execute()
        {
            
        }
    }
}
