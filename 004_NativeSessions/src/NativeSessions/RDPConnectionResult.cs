namespace Daldevel.NativeSessions
{
    public class RDPConnectionResult
    {
        #region Properties
        public int ErrorCode { get; set; }
        public bool Succesful { get; set; }
        #endregion
    }
}
