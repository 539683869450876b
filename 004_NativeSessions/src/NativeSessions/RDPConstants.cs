namespace Daldevel.NativeSessions
{
    public static class RDPConstants
    {
        #region Keyboard flags
        public const int KBD_FLAGS_EXTENDED = 0x0100;
        public const int KBD_FLAGS_DOWN = 0x4000;
        public const int KBD_FLAGS_RELEASE = 0x8000;
        #endregion
    }
}
