/*
 * Wraps an IApplicationToolAddOn as an application tool, passing its name, images and execution
 * through to the add-on. Each member checks for a null add-on first, returning null images, an
 * empty name or doing nothing instead of throwing.
 */
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ApplicationToolAddOn : BaseApplicationTool
    {
        public ApplicationToolAddOn(IApplicationToolAddOn addOn)
        {
            this.AddOn = addOn;
        }

        public IApplicationToolAddOn AddOn { get; private set; }

        public bool IsAddOn { get; set; }

        public override Image LargeImage
        {
            get
            {
                if (this.AddOn == null) return null;

                return this.AddOn.LargeImage;
            }
        }

        public override string Name
        {
            get
            {
                // The name comes from the add-on's menu text, so a value stored through the base
                // class's Name setter is never returned here.
                if (this.AddOn == null) return string.Empty;

                return this.AddOn.MenuText;
            }
        }

        public override Image SmallImage
        {
            get
            {
                if (this.AddOn == null) return null;

                return this.AddOn.SmallImage;
            }
        }

        public override void Execute()
        {
            if (this.AddOn == null) return;
            this.AddOn.Execute();
        }
    }
}
