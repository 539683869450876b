using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The command line settings of an entry: what each of its five parameters holds.
    /// </summary>
    [Serializable]
    public class CmdConnection
    {
        #region Properties
        public CmdParamDataType Parameter1DataType { get; set; }

        public CmdParamDataType Parameter2DataType { get; set; }

        public CmdParamDataType Parameter3DataType { get; set; }

        public CmdParamDataType Parameter4DataType { get; set; }

        public CmdParamDataType Parameter5DataType { get; set; }
        #endregion
    }
}
