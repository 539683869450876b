using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A security question that a web site asks, with the answer the user gave it.
    /// </summary>
    [Serializable]
    public class WebSecurityQuestion
    {
        #region Properties
        public string Answer { get; set; }

        public string Question { get; set; }
        #endregion
    }
}
