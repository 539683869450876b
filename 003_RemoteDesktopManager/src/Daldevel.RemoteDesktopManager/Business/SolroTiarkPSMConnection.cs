using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a Solro Tiark PSM server entry: the server, the template of the sessions opened through it and its connection components.
    /// </summary>
    [Serializable]
    public class SolroTiarkPSMConnection
    {
        #region Properties
        public string[] ComponentList { get; set; } = new string[0];

        public string SolroTiarkServer { get; set; }

        public string TemplateID { get; set; }
        #endregion
    }
}
