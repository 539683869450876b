/*
 * Base for application tools: holds descriptive and launch settings and leaves Execute to
 * subclasses. Tools start enabled, report not being system tools unless overridden, and fall back
 * to the shared add-on images. GetImage expands variables in an executable name, asks the image
 * service for an image at the given default width, and logs any exception at debug level before
 * returning null.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class BaseApplicationTool
    {
        protected BaseApplicationTool()
        {
            this.Enabled = true;
        }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public string Executable { get; set; }

        public virtual bool IsSystem
        {
            get { return false; }
        }
        public virtual Image LargeImage
        {
            get { return ImageResources.SessionAddOnLarge; }
        }

        public virtual string Name { get; set; }

        public string Parameters { get; set; }

        public virtual Image SmallImage
        {
            get { return ImageResources.SessionAddOnSmall; }
        }
        public abstract void Execute();

        protected static Image GetImage(string executableName, int defaultWidth)
        {
            try
            {
                var envExecutableName = VariableManager.ExpandVariables(executableName);

                // A null or empty name returns null before the image service is reached.
                if (string.IsNullOrEmpty(executableName))
                    return null;

                return Kernel.ImageService.GetImage(envExecutableName, defaultWidth);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
            return null;
        }
    }
}
