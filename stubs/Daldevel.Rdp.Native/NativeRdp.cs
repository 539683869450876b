// Stand-in for the native RDP library (Daldevel.Rdp.Native) behind 004_NativeSessions, which can't be had here.
// It draws no remote screen: an instance keeps the settings it is given, "connects" by opening a TCP connection
// to the host and port, reports each pending event round while that connection is open, and fails with the
// socket's error code when the host can't be reached. Keyboard, mouse and clipboard input is dropped.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Daldevel.Rdp.Native
{
    public static class NativeRdp
    {
        #region Callbacks
        public delegate bool AuthenticateCallback(IntPtr instance, ref string username, ref string password, ref string domain);
        public delegate void ClipboardUpdateCallback(IntPtr instance, IntPtr buffer, int length);
        public delegate void DefaultCursorCallback(IntPtr instance);
        public delegate IntPtr DesktopSizeChangedCallback(IntPtr instance, int width, int height);
        public delegate void ErrorCallback(IntPtr instance, int code);
        public delegate IntPtr FreeCursorCallback(IntPtr instance, uint id);
        public delegate void NewCursorCallback(IntPtr instance, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);
        public delegate void RegionUpdatedCallback(IntPtr instance, int x, int y, int width, int height);
        public delegate void SetCursorCallback(IntPtr instance, uint id);
        public delegate bool VerifyX509CertificateCallback(IntPtr instance, IntPtr data, int length, string hostname, int port, uint flags);
        #endregion

        #region Members
        private sealed class Instance
        {
            public string Host;
            public uint Port;
            public TcpClient Client;
            public int LastError;
            public ErrorCallback OnError;
        }

        private static readonly Dictionary<IntPtr, Instance> Instances = new Dictionary<IntPtr, Instance>();
        private static int nextHandle;
        #endregion

        #region Instance
        public static IntPtr CreateInstance()
        {
            lock (Instances)
            {
                var handle = new IntPtr(++nextHandle);
                Instances[handle] = new Instance();
                return handle;
            }
        }

        public static void FreeInstance(IntPtr instance)
        {
            Disconnect(instance);
            lock (Instances)
            {
                Instances.Remove(instance);
            }
        }

        private static Instance Find(IntPtr instance)
        {
            lock (Instances)
            {
                Instances.TryGetValue(instance, out var found);
                return found;
            }
        }
        #endregion

        #region Connection
        public static void SetConnectionInfo(IntPtr instance, string host, string username, string password, string domain, uint width, uint height, uint colorDepth, uint port, int codecLevel)
        {
            var found = Find(instance);
            if (found != null)
            {
                found.Host = host;
                found.Port = port == 0 ? 3389 : port;
            }
        }

        public static int Connect(IntPtr instance)
        {
            var found = Find(instance);
            if (found == null || string.IsNullOrEmpty(found.Host))
            {
                return 0;
            }

            try
            {
                found.Client = new TcpClient();
                found.Client.Connect(found.Host, (int)found.Port);
                return 1;
            }
            catch (SocketException ex)
            {
                found.LastError = ex.ErrorCode;
                found.OnError?.Invoke(instance, ex.ErrorCode);
                return 0;
            }
        }

        public static void Disconnect(IntPtr instance)
        {
            var found = Find(instance);
            if (found?.Client != null)
            {
                found.Client.Close();
                found.Client = null;
            }
        }

        public static int GetLastError(IntPtr instance)
        {
            return Find(instance)?.LastError ?? 0;
        }

        /// <summary>
        /// The text of an error code, as a native string (the caller reads it with Marshal.PtrToStringAuto).
        /// </summary>
        public static IntPtr GetErrorInfoString(int code)
        {
            string text = code == 0 ? "No error." : string.Format("The RDP connection failed (error {0}): {1}", code, new SocketException(code).Message);
            return System.Runtime.InteropServices.Marshal.StringToHGlobalAuto(text);
        }

        public static void WaitForSingleObject(IntPtr instance)
        {
            Thread.Sleep(50);
        }

        public static int CheckEventHandles(IntPtr instance, IntPtr buffer)
        {
            var client = Find(instance)?.Client;
            return client != null && client.Connected ? 1 : 0;
        }
        #endregion

        #region Settings the stand-in keeps no use for
        public static void SetOnError(IntPtr instance, ErrorCallback callback)
        {
            var found = Find(instance);
            if (found != null)
            {
                found.OnError = callback;
            }
        }

        public static void SetInitialBuffer(IntPtr instance, IntPtr buffer) { }
        public static void SetPaths(IntPtr instance, string homePath) { }
        public static void SetConsoleMode(IntPtr instance, bool console, bool restrictedAdmin) { }
        public static void SetSmartSizing(IntPtr instance, bool smartSizing) { }
        public static void SetPerformanceFlags(IntPtr instance, bool disableWallpaper, bool allowFontSmoothing, bool allowDesktopComposition, bool bitmapCache, bool disableFullWindowDrag, bool disableMenuAnims, bool disableThemes) { }
        public static void SetRedirectClipboard(IntPtr instance, bool redirect) { }
        public static void SetRedirectSmartCards(IntPtr instance, bool redirect) { }
        public static void SyncToggleKeys(IntPtr instance) { }
        public static void SetAlternateShell(IntPtr instance, string shell) { }
        public static void SetShellWorkingDirectory(IntPtr instance, string directory) { }
        public static void SetRedirectAllDrives(IntPtr instance, bool redirect) { }
        public static void SetRedirectHomeDrive(IntPtr instance, bool redirect) { }
        public static void RedirectDrive(IntPtr instance, string name, string path) { }
        public static void SetLoadBalanceInfo(IntPtr instance, string info) { }
        public static void SetSecurityInfo(IntPtr instance, bool useTls, bool useNla) { }
        public static void SetHyperVInfo(IntPtr instance, string preConnectionBlob) { }
        public static void SetOnRegionUpdated(IntPtr instance, RegionUpdatedCallback callback) { }
        public static void SetOnAuthenticate(IntPtr instance, AuthenticateCallback callback) { }
        public static void SetOnDesktopSizeChanged(IntPtr instance, DesktopSizeChangedCallback callback) { }
        public static void SetOnVerifyX509Certificate(IntPtr instance, VerifyX509CertificateCallback callback) { }
        public static void SetOnCursorNotifications(IntPtr instance, NewCursorCallback newCursor, FreeCursorCallback freeCursor, SetCursorCallback setCursor, DefaultCursorCallback defaultCursor) { }
        public static void SetOnClipboardUpdate(IntPtr instance, ClipboardUpdateCallback callback) { }
        public static void SetGatewaySettings(IntPtr instance, string hostname, int port, string username, string password, string domain, bool bypassLocal, bool useGateway, bool useSameCredentials) { }
        public static void SetKeyboardLayout(IntPtr instance, uint layoutId) { }
        #endregion

        #region Input the stand-in drops
        public static uint GetVKFromKeyCode(uint keyCode, int keyboardType)
        {
            return keyCode;
        }

        public static uint GetScanCodeFromVK(uint vk, int keyboardType)
        {
            return vk;
        }

        public static void SendScanCode(IntPtr instance, int flags, uint scanCode) { }
        public static void SendUnicode(IntPtr instance, int code) { }
        public static void SendCursorEvent(IntPtr instance, int x, int y, int flags) { }
        public static void SendClipboard(IntPtr instance, string text, int length) { }
        #endregion
    }
}
