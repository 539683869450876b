using System.IO;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The administrator's policy, read from the policy file beside the configuration when there is one.
    /// </summary>
    public static class PolicyService
    {
        #region Fields
        private static Policy policy;
        #endregion

        #region Properties
        public static Policy Policy => policy ?? (policy = Load());

        private static string PolicyFileName => Path.Combine(FileService.ApplicationDirectory, "RemoteDesktopManager.policy.xml");
        #endregion

        #region Methods
        private static Policy Load()
        {
            if (!File.Exists(PolicyFileName))
            {
                return new Policy();
            }

            using (var stream = File.OpenRead(PolicyFileName))
            {
                return (Policy)new XmlSerializer(typeof(Policy)).Deserialize(stream);
            }
        }
        #endregion
    }
}
