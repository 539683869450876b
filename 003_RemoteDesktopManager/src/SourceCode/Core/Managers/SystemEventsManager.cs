using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SystemEventsManager
    {
        private static bool needTimeChangedRegistration;

        private static readonly Dictionary<Guid, TimeSpan> timeOffset = new Dictionary<Guid, TimeSpan>();
        private static readonly object timeOffsetLock = new object();
        /// <summary>
        /// Returns the stored time difference for the given key, or null if none is stored
        /// </summary>
        public static TimeSpan? GetTimeOffset(Guid key)
        {
            lock (timeOffsetLock)
            {
                if (!timeOffset.ContainsKey(key))
                {
                    return null;
                }
                return timeOffset[key];
            }
        }

        /// <summary>
        /// Set a time difference for a key
        /// </summary>
        public static void SetTimeOffset(Guid key, TimeSpan offset)
        {
            if (needTimeChangedRegistration)
            {
                needTimeChangedRegistration = false;
            }


            lock (timeOffsetLock)
            {
                if (!timeOffset.ContainsKey(key))
                {
                    timeOffset.Add(key, offset);
                }
                timeOffset[key] = offset;
            }
        }

        /// <summary>
        /// Clears every stored time difference
        /// </summary>
        private static void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            lock (timeOffsetLock)
            {
                timeOffset.Clear();
            }
        }
    }
}
