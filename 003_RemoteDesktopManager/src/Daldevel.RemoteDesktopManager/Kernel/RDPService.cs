using System.Collections.Generic;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// What the RDP sessions need from the system: the keyboard layouts that a session can use.
    /// </summary>
    public static class RDPService
    {
        #region Methods
        public static Core.DataTable GetKeyboardLayoutDataTable()
        {
            var table = new Core.DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("LayoutCode");

            var layoutCodes = new HashSet<string>();

            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                int layoutId = culture.KeyboardLayoutId;

                if (layoutId <= 0)
                {
                    continue;
                }

                string layoutCode = layoutId.ToString("X8");

                if (layoutCodes.Add(layoutCode))
                {
                    table.Rows.Add(culture.DisplayName, layoutCode);
                }
            }

            return table;
        }
        #endregion
    }
}
