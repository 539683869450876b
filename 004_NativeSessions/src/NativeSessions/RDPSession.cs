/*
 * Drives one native RDP client instance and bridges its events to managed delegate properties.
 * Connect allocates a 4-bytes-per-pixel frame buffer, creates the native instance, registers it in
 * a static map keyed by its handle, pushes the configuration, and installs callbacks.
 * StartUpdateProcess must follow a successful Connect: it sets IsRunning and starts a thread that
 * pumps native events until the native side fails or Disconnect clears IsRunning, then frees the
 * instance and buffer. The static callbacks use the instance handle to find the owning session in
 * the map. Each input method does nothing unless the session is running and still holds a native
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Daldevel.Utils;

namespace Daldevel.NativeSessions
{
    public class RDPSession : IRDPSession
    {
        #region Members

        /// <summary>
        /// Shared by every session, so that static native callbacks can map the instance handle
        /// they receive back to the session. An entry is added in Connect and removed when Connect
        /// fails or the update thread finishes.
        /// </summary>
        private static readonly Dictionary<IntPtr, RDPSession> SessionsByInstance = new Dictionary<IntPtr, RDPSession>();

        /// <summary>
        /// Keys in this set are sent as scancodes even when Unicode input is enabled; it is filled
        /// by BuildUnicodeExcludeList.
        /// </summary>
        private readonly HashSet<Gdk.Key> ExcludedUnicodeKeys = new HashSet<Gdk.Key>();

        /// <summary>
        /// These delegates are handed to native code as function pointers, so they are kept in
        /// fields to stay reachable for as long as the session lives, and the garbage collector
        /// cannot reclaim them while native code may still call them.
        /// </summary>
        private Daldevel.Rdp.Native.NativeRdp.RegionUpdatedCallback regionUpdatedCallback;
        private Daldevel.Rdp.Native.NativeRdp.AuthenticateCallback authenticateCallback;
        
        private Daldevel.Rdp.Native.NativeRdp.DesktopSizeChangedCallback desktopSizeChangedCallback;
        private Daldevel.Rdp.Native.NativeRdp.VerifyX509CertificateCallback verifyX509CertificateCallback;

        private Daldevel.Rdp.Native.NativeRdp.NewCursorCallback newCursorCallback;
        private Daldevel.Rdp.Native.NativeRdp.FreeCursorCallback freeCursorCallback;
        private Daldevel.Rdp.Native.NativeRdp.SetCursorCallback setCursorCallback;
        private Daldevel.Rdp.Native.NativeRdp.DefaultCursorCallback defaultCursorCallback;
        private Daldevel.Rdp.Native.NativeRdp.ClipboardUpdateCallback clipboardUpdateCallback;
        private Daldevel.Rdp.Native.NativeRdp.ErrorCallback errorCallback;
            
        private int width;
        private int height;

        /// <summary>
        /// Must be set before Connect, which reads it on every configuration step.
        /// </summary>
        public RDPConfiguration Configuration { get; set; }
        /// <summary>
        /// Zero before Connect and again after the update thread frees the native instance; the
        /// input methods check it.
        /// </summary>
        private IntPtr Instance { get; set; }
        public string IPCContainderID { get; set; }
        /// <summary>
        /// When true, the frame buffer is shared memory created under IPCContainderID; otherwise it
        /// is an unmanaged buffer.
        /// </summary>
        public bool IPCContainer { get; set; }
        /// <summary>
        /// Replaced, not resized, whenever the server changes the desktop size, so callers must
        /// re-read it after OnDesktopSizeChanged.
        /// </summary>
        public IMemoryBuffer MemoryBuffer { get; private set; }

        public OnAuthentication OnAuthentication { get; set; }
        public OnDisconnectionCompleted OnDisconnectionCompleted { get; set; }
        public OnNewCursor OnNewCursor { get; set; }
        public OnFreeCursor OnFreeCursor { get; set; }
        public OnSetCursor OnSetCursor { get; set; }
        public OnDefaultCursor OnDefaultCursor { get; set; }
        public RegionUpdated OnRegionUpdated { get; set; }
        public DesktopSizeChanged OnDesktopSizeChanged { get; set; }
        public ServerClipboardChanged ServerClipboardChanged { get; set; }
        public ErrorCodeReceived ErrorCodeReceived { get; set; }

        public int Height { get { return height; } set { height = value; } }
        /// <summary>
        /// Odd widths are rounded up to even: 1023 is stored as 1024, and 1024 stays 1024. Height
        /// is stored unchanged.
        /// </summary>
        public int Width { get { return width; } set { width = value + (value % 2); } }

        /// <summary>
        /// Set only by StartUpdateProcess and cleared by Disconnect; the update loop polls it.
        /// </summary>
        public bool IsRunning { get; private set; }

        #endregion

        /// <summary>
        /// Sets up and opens the connection but does not start event processing. Failures before
        /// the native connect attempt report int.MaxValue.
        /// </summary>
        public RDPConnectionResult Connect()
        {
            // The set ignores duplicates, so repeated Connect calls do not grow it.
            BuildUnicodeExcludeList();

            // Four bytes per pixel; for example, 1024 x 768 needs 3,145,728 bytes.
            MemoryBuffer = IPCContainer ? SharedMemoryBuffer.NewInstanceCreate(IPCContainderID, Width * Height * 4) : (IMemoryBuffer)UnmanagedMemoryBuffer.NewInstance(Width * Height * 4);

            if (MemoryBuffer == null)
            {
                return new RDPConnectionResult()
                {
                    ErrorCode = int.MaxValue,
                    Succesful = false
                };
            }

            Instance = Daldevel.Rdp.Native.NativeRdp.CreateInstance();

            if (Instance == IntPtr.Zero)
            {
                return new RDPConnectionResult()
                {
                    ErrorCode = int.MaxValue,
                    Succesful = false
                };
            }

            // Registered before any callback is installed, so callbacks raised during setup can
            // find this session. Dictionary.Add throws if the handle is already a key.
            SessionsByInstance.Add(Instance, this);

            // The delegate is stored in its field before registration so that it stays alive.
            errorCallback = OnErrorCallback;
            Daldevel.Rdp.Native.NativeRdp.SetOnError(Instance, errorCallback);

            // Native code draws into this buffer until a resize supplies a new one.
            Daldevel.Rdp.Native.NativeRdp.SetInitialBuffer(Instance, MemoryBuffer.Handle);
            Daldevel.Rdp.Native.NativeRdp.SetPaths(Instance, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
            Daldevel.Rdp.Native.NativeRdp.SetConsoleMode(Instance, Configuration.UseConsoleMode, Configuration.UseRestrictAdminMode);
            Daldevel.Rdp.Native.NativeRdp.SetSmartSizing(Instance, Configuration.SmartSizing);
            Daldevel.Rdp.Native.NativeRdp.SetPerformanceFlags(Instance, Configuration.DisableWallpaper, Configuration.AllowFontSmoothing, Configuration.AllowDesktopComposition, Configuration.EnableBitmapCache, Configuration.DisableFullWindowDrag, Configuration.DisableMenuAnims, Configuration.DisableThemes);

            Daldevel.Rdp.Native.NativeRdp.SetRedirectClipboard(Instance, Configuration.RedirectClipboard);
            Daldevel.Rdp.Native.NativeRdp.SetRedirectSmartCards(Instance, Configuration.RedirectSmartCards);

            Daldevel.Rdp.Native.NativeRdp.SyncToggleKeys(Instance);

            // The alternate shell and its working directory are sent only outside seamless mode.
            if (!Configuration.UseSeamlessMode && Configuration.UseAlternateShell)
            {
                Daldevel.Rdp.Native.NativeRdp.SetAlternateShell(Instance, Configuration.AlternateShell);
                Daldevel.Rdp.Native.NativeRdp.SetShellWorkingDirectory(Instance, Configuration.ShellWorkingDirectory);
            }

            if (Configuration.RedirectHardDrives)
            {
                Daldevel.Rdp.Native.NativeRdp.SetRedirectAllDrives(Instance, Configuration.RedirectAllDrives);
                Daldevel.Rdp.Native.NativeRdp.SetRedirectHomeDrive(Instance, Configuration.RedirectHomeFolder);

                // Individual folders are added only when specific-folder redirection is on and the
                // list has entries.
                if (!ExtensionUtils.IsEmpty(Configuration.RedirectedDrives) && Configuration.RedirectSpecificFolders)
                {
                    foreach (var redirectedDrive in Configuration.RedirectedDrives)
                    {
                        // The share name is the text after the last '/': "/home/u/Docs" gives
                        // "Docs". A path without '/' is used whole, and a path ending in '/' gives
                        // an empty name.
                        var drive = redirectedDrive.Substring(redirectedDrive.LastIndexOf('/') + 1);
                        Daldevel.Rdp.Native.NativeRdp.RedirectDrive(Instance, drive, redirectedDrive);
                    }
                }
            }

            if (!string.IsNullOrEmpty(Configuration.LoadBalancingInfo))
            {
                Daldevel.Rdp.Native.NativeRdp.SetLoadBalanceInfo(Instance, Configuration.LoadBalancingInfo);
            }

            // Width is already even here because of the setter rounding.
            Daldevel.Rdp.Native.NativeRdp.SetConnectionInfo(Instance, Configuration.Host, Configuration.Username, Configuration.Password, Configuration.Domain, (uint)Width, (uint)Height, (uint)Configuration.ScreenColor, (uint)Configuration.Port, Configuration.CodecLevel);

            Daldevel.Rdp.Native.NativeRdp.SetSecurityInfo(Instance, Configuration.UseTLS, Configuration.UseNLA);

            if (!string.IsNullOrEmpty(Configuration.PreConnectionBlob))
            {
                Daldevel.Rdp.Native.NativeRdp.SetHyperVInfo(Instance, Configuration.PreConnectionBlob);
            }

            // Every delegate goes into a field before native code receives it.
            regionUpdatedCallback = OnRegionUpdatedCallback;
            authenticateCallback = OnAuthenticateCallback;
            verifyX509CertificateCallback = OnVerifyX509CertificateCallback;
            desktopSizeChangedCallback = OnDesktopSizeChangedCallback;
            newCursorCallback = OnNewCursorCallback;
            freeCursorCallback = OnFreeCursorCallback;
            setCursorCallback = OnSetCursorCallback;
            defaultCursorCallback = OnDefaultCursorCallback;
            clipboardUpdateCallback = OnClipboardUpdateCallback;

            Daldevel.Rdp.Native.NativeRdp.SetOnRegionUpdated(Instance, regionUpdatedCallback);
            Daldevel.Rdp.Native.NativeRdp.SetOnAuthenticate(Instance, authenticateCallback);
            Daldevel.Rdp.Native.NativeRdp.SetOnDesktopSizeChanged(Instance, desktopSizeChangedCallback);
            Daldevel.Rdp.Native.NativeRdp.SetOnVerifyX509Certificate(Instance, verifyX509CertificateCallback);
            Daldevel.Rdp.Native.NativeRdp.SetOnCursorNotifications(Instance, newCursorCallback, freeCursorCallback, setCursorCallback, defaultCursorCallback);
            Daldevel.Rdp.Native.NativeRdp.SetOnClipboardUpdate(Instance, clipboardUpdateCallback);

            if (!string.IsNullOrEmpty(Configuration.GatewayHostname))
            {
                // Null gateway credentials are replaced with empty strings before they reach
                // native code.
                Daldevel.Rdp.Native.NativeRdp.SetGatewaySettings(Instance, Configuration.GatewayHostname ?? string.Empty, Configuration.GatewayPort, Configuration.GatewayUsername ?? string.Empty, Configuration.GatewayPassword ?? string.Empty, Configuration.GatewayDomain ?? string.Empty, Configuration.GatewayBypassLocal, true, true);
            }

            Daldevel.Rdp.Native.NativeRdp.SetKeyboardLayout(Instance, Configuration.KeyboardLayoutID);

            // A result of zero or less means failure. The error code is read before FreeInstance,
            // because GetLastError queries the instance being freed.
            if (Daldevel.Rdp.Native.NativeRdp.Connect(Instance) <= 0)
            {
                var errorCode = GetLastError();
                SessionsByInstance.Remove(Instance);
                Daldevel.Rdp.Native.NativeRdp.FreeInstance(Instance);

                return new RDPConnectionResult()
                {
                    ErrorCode = errorCode == 0 ? int.MaxValue : errorCode,
                    Succesful = false
                };
            }

            // On success, events are not processed until StartUpdateProcess is called.
            return new RDPConnectionResult()
            {
                Succesful = true
            };
        }

        /// <summary>
        /// Does not touch the native instance. It detaches the drawing handlers and clears
        /// IsRunning; the update thread sees this on its next loop check, then performs the native
        /// disconnect, frees the instance and buffer, and raises OnDisconnectionCompleted.
        /// </summary>
        public void Disconnect()
        {
            OnRegionUpdated = null;
            OnDesktopSizeChanged = null;
            IsRunning = false;
        }

        /// <summary>
        /// Uses the Unicode path when Unicode input is on, the key is not excluded and Ctrl is not
        /// held. On that path only key-down sends a character, and releases are dropped. Otherwise
        /// the hardware keycode is converted to a virtual key and then to a scancode.
        /// </summary>
        public void SendKeyboardInput(Gdk.Key key, Gdk.ModifierType state, uint keyValue, ushort hardwareKeycode, bool down)
        {
            if (!IsRunning || Instance == IntPtr.Zero)
            {
                return;
            }

            if (Configuration.SendUnicode && !ExcludedUnicodeKeys.Contains(key) && ((state & Gdk.ModifierType.ControlMask) == 0))
            {
                if (down)
                {
                    Daldevel.Rdp.Native.NativeRdp.SendUnicode(Instance, Convert.ToInt32(keyValue));
                }
            }
            else
            {
                uint vsc = Daldevel.Rdp.Native.NativeRdp.GetScanCodeFromVK(Daldevel.Rdp.Native.NativeRdp.GetVKFromKeyCode(hardwareKeycode, 2), 4);
                // Bit 0x100 marks an extended key; the value is then cut to its low byte. For
                // example, 0x148 becomes 0x48 with KBD_FLAGS_EXTENDED added.
                bool isExtended = (vsc & 0x100) > 0;
                vsc &= 0xff;

                int flags = down ? RDPConstants.KBD_FLAGS_DOWN : RDPConstants.KBD_FLAGS_RELEASE;

                if (isExtended)
                {
                    flags |= RDPConstants.KBD_FLAGS_EXTENDED;
                }

                Daldevel.Rdp.Native.NativeRdp.SendScanCode(Instance, flags, vsc);
            }
        }

        /// <summary>
        /// Sends the caller's scancode and flags unchanged.
        /// </summary>
        public void SendKeyboardInput(uint scanCode, int flags)
        {
            if (!IsRunning || Instance == IntPtr.Zero)
            {
                return;
            }

            Daldevel.Rdp.Native.NativeRdp.SendScanCode(Instance, flags, scanCode);
        }

        public void SendKeyboardInput(uint hardwareKeycode, bool down)
        {
            if (!IsRunning || Instance == IntPtr.Zero)
            {
                return;
            }

            // Unlike the Gdk overload, vsc is not masked to its low byte, so a value such as 0x148
            // is sent whole, along with the extended flag.
            uint vsc = Daldevel.Rdp.Native.NativeRdp.GetScanCodeFromVK(Daldevel.Rdp.Native.NativeRdp.GetVKFromKeyCode(hardwareKeycode, 2), 4);
            bool isExtended = (vsc & 0x100) > 0;

            int flags = down ? RDPConstants.KBD_FLAGS_DOWN : RDPConstants.KBD_FLAGS_RELEASE;

            if (isExtended)
            {
                flags |= RDPConstants.KBD_FLAGS_EXTENDED;
            }
            Daldevel.Rdp.Native.NativeRdp.SendScanCode(Instance, flags, vsc);
        }

        /// <summary>
        /// Sends the UTF-16 code unit in a single call, with no separate down and up events.
        /// </summary>
        public void SendKeyboardInput(char unicodeChar)
        {
            if (!IsRunning || Instance == IntPtr.Zero)
            {
                return;
            }

            Daldevel.Rdp.Native.NativeRdp.SendUnicode(Instance, unicodeChar);
        }

        public void SendMouseInput(int flags, int x, int y)
        {
            if (!IsRunning || Instance == IntPtr.Zero)
            {
                return;
            }

            // Note the native argument order: x and y come before flags, which is the reverse of
            // this method's signature.
            Daldevel.Rdp.Native.NativeRdp.SendCursorEvent(Instance, x, y, flags);
        }

        /// <summary>
        /// Null text is ignored. The length passed is text.Length, which counts UTF-16 code units.
        /// </summary>
        public void SendClipboard(string text)
        {
            if (!IsRunning || Instance == IntPtr.Zero || text == null)
            {
                return;
            }

            Daldevel.Rdp.Native.NativeRdp.SendClipboard(Instance, text, text.Length);
        }

        private int GetLastError()
        {
            return Daldevel.Rdp.Native.NativeRdp.GetLastError(Instance);
        }

        /// <summary>
        /// Accepts the certificate for the NoAuth, PromptDialog and HaltOnFailure levels. It
        /// rejects it for any other level and for an unregistered instance. The level is read from
        /// this session's Configuration.
        /// </summary>
        private bool OnVerifyX509CertificateCallback(IntPtr instance, IntPtr data, int length, string hostname, int port, uint flags)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return false;
            }

            var session = SessionsByInstance[instance];

            if (Configuration.AuthentificationLevel == Daldevel.RemoteDesktopManager.AuthentificationLevel.NoAuth ||
                Configuration.AuthentificationLevel == Daldevel.RemoteDesktopManager.AuthentificationLevel.PromptDialog)
            {
                return true;
            }
            else if (Configuration.AuthentificationLevel == Daldevel.RemoteDesktopManager.AuthentificationLevel.HaltOnFailure)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forwards the credentials by ref, so the handler can replace the username, password and
        /// domain that native code then uses. The result is false when the instance is unknown or
        /// no handler is set.
        /// </summary>
        private static bool OnAuthenticateCallback(IntPtr instance, ref string username, ref string password, ref string domain)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return false;
            }
            return SessionsByInstance[instance].OnAuthentication?.Invoke(ref username, ref password, ref domain) ?? false;
        }

        /// <summary>
        /// Reads a null-terminated string from the native buffer and cuts it to at most length
        /// characters. For example, a 10-character string with length 6 yields its first 6
        /// characters. The try block also covers the handler call, so exceptions thrown by
        /// ServerClipboardChanged are swallowed as well.
        /// </summary>
        private static void OnClipboardUpdateCallback(IntPtr instance, IntPtr buffer, int length)
        {
            if (!SessionsByInstance.ContainsKey(instance) || buffer == IntPtr.Zero)
            {
                return;
            }

            var session = SessionsByInstance[instance];

            if (session == null)
            {
               return;
            }

            try
            {
                var ptr = Marshal.PtrToStringAuto(buffer);
                if(ptr == null)
                {
                    return;
                }
                var text = ptr.Substring(0, ptr.Length > length ? length : ptr.Length);
                session.ServerClipboardChanged?.Invoke(text);
            }
            catch (Exception)
            {
                //Handle some invalid unicodes exception.
            }
        }

        /// <summary>
        /// Stores the new size and swaps in a newly allocated buffer, disposing the old one first.
        /// It then notifies the handler and returns the new buffer's handle so native code draws
        /// into it. The buffer uses the rounded width: 1023 x 768 gives 1024 * 768 * 4 bytes, while
        /// the handler receives the raw 1023. An unknown instance returns IntPtr.Zero.
        /// </summary>
        private static IntPtr OnDesktopSizeChangedCallback(IntPtr instance, int width, int height)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return IntPtr.Zero;
            }
            
            var session = SessionsByInstance[instance];

            session.Width = width;
            session.Height = height;

            session.MemoryBuffer.Dispose();
            session.MemoryBuffer = session.IPCContainer ? SharedMemoryBuffer.NewInstanceCreate(session.IPCContainderID, session.Width * session.Height * 4) : (IMemoryBuffer)UnmanagedMemoryBuffer.NewInstance(session.Width * session.Height * 4);
            session.OnDesktopSizeChanged?.Invoke(width, height);

            return session.MemoryBuffer.Handle;
        }

        /// <summary>
        /// Passes the native error code to ErrorCodeReceived, if a handler is set.
        /// </summary>
        private static void OnErrorCallback(IntPtr instance, int code)
        {
            SessionsByInstance[instance]?.ErrorCodeReceived?.Invoke(code);
        }

        /// <summary>
        /// Forwards the dirty rectangle in buffer coordinates. After Disconnect the handler is
        /// null, so updates stop reaching it.
        /// </summary>
        private static void OnRegionUpdatedCallback(IntPtr instance, int x, int y, int width, int height)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return;
            }

            SessionsByInstance[instance].OnRegionUpdated?.Invoke(x, y, width, height);
        }

        /// <summary>
        /// Passes the cursor's id, pixel data pointer, geometry and hotspot through unchanged; the
        /// id later identifies it in the set and free callbacks.
        /// </summary>
        private static void OnNewCursorCallback(IntPtr instance, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return;
            }

            SessionsByInstance[instance].OnNewCursor?.Invoke(id, data, x, y, w, h, hotX, hotY);
        }

        private static void OnDefaultCursorCallback(IntPtr instance)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return;
            }

            SessionsByInstance[instance].OnDefaultCursor?.Invoke();
        }

        private static void OnSetCursorCallback(IntPtr instance, uint id)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return;
            }

            SessionsByInstance[instance].OnSetCursor?.Invoke(id);
        }

        /// <summary>
        /// Returns whatever pointer the handler gives for the freed cursor, or IntPtr.Zero when
        /// there is no handler or the instance is unknown.
        /// </summary>
        private static IntPtr OnFreeCursorCallback(IntPtr instance, uint id)
        {
            if (!SessionsByInstance.ContainsKey(instance))
            {
                return IntPtr.Zero;
            }

            var session = SessionsByInstance[instance];
            return session.OnFreeCursor != null ? session.OnFreeCursor(id) : IntPtr.Zero;
        }

        /// <summary>
        /// Lists navigation, editing, function, keypad, lock and modifier keys, so these travel as
        /// scancodes even in Unicode mode. Home and End are added twice, but the set keeps one
        /// entry each.
        /// </summary>
        private void BuildUnicodeExcludeList()
        {
            ExcludedUnicodeKeys.Add(Gdk.Key.BackSpace);
            ExcludedUnicodeKeys.Add(Gdk.Key.Left);
            ExcludedUnicodeKeys.Add(Gdk.Key.Up);
            ExcludedUnicodeKeys.Add(Gdk.Key.Right);
            ExcludedUnicodeKeys.Add(Gdk.Key.Down);
            ExcludedUnicodeKeys.Add(Gdk.Key.Insert);
            ExcludedUnicodeKeys.Add(Gdk.Key.Home);
            ExcludedUnicodeKeys.Add(Gdk.Key.Page_Up);
            ExcludedUnicodeKeys.Add(Gdk.Key.Delete);
            ExcludedUnicodeKeys.Add(Gdk.Key.End);
            ExcludedUnicodeKeys.Add(Gdk.Key.Page_Down);
            ExcludedUnicodeKeys.Add(Gdk.Key.Print);
            ExcludedUnicodeKeys.Add(Gdk.Key.Key_3270_PrintScreen);
            ExcludedUnicodeKeys.Add(Gdk.Key.Scroll_Lock);
            ExcludedUnicodeKeys.Add(Gdk.Key.Break);
            ExcludedUnicodeKeys.Add(Gdk.Key.Pause);
            ExcludedUnicodeKeys.Add(Gdk.Key.Home);
            ExcludedUnicodeKeys.Add(Gdk.Key.End);
            ExcludedUnicodeKeys.Add(Gdk.Key.Num_Lock);
            ExcludedUnicodeKeys.Add(Gdk.Key.Tab);
            ExcludedUnicodeKeys.Add(Gdk.Key.Return);
            ExcludedUnicodeKeys.Add(Gdk.Key.Escape);
            ExcludedUnicodeKeys.Add(Gdk.Key.F1);
            ExcludedUnicodeKeys.Add(Gdk.Key.F2);
            ExcludedUnicodeKeys.Add(Gdk.Key.F3);
            ExcludedUnicodeKeys.Add(Gdk.Key.F4);
            ExcludedUnicodeKeys.Add(Gdk.Key.F5);
            ExcludedUnicodeKeys.Add(Gdk.Key.F6);
            ExcludedUnicodeKeys.Add(Gdk.Key.F7);
            ExcludedUnicodeKeys.Add(Gdk.Key.F8);
            ExcludedUnicodeKeys.Add(Gdk.Key.F9);
            ExcludedUnicodeKeys.Add(Gdk.Key.F10);
            ExcludedUnicodeKeys.Add(Gdk.Key.F11);
            ExcludedUnicodeKeys.Add(Gdk.Key.F12);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Enter);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Add);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Subtract);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Multiply);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Divide);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Decimal);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_0);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_1);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_2);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_3);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_4);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_5);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_6);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_7);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_8);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_9);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Begin);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Home);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Up);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Page_Up);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Left);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Right);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_End);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Down);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Page_Down);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Insert);
            ExcludedUnicodeKeys.Add(Gdk.Key.KP_Delete);
            ExcludedUnicodeKeys.Add(Gdk.Key.Control_L);
            ExcludedUnicodeKeys.Add(Gdk.Key.Control_R);
            ExcludedUnicodeKeys.Add(Gdk.Key.Shift_L);
            ExcludedUnicodeKeys.Add(Gdk.Key.Shift_R);
            ExcludedUnicodeKeys.Add(Gdk.Key.Alt_L);
            ExcludedUnicodeKeys.Add(Gdk.Key.Alt_R);
            ExcludedUnicodeKeys.Add(Gdk.Key.Super_L);
            ExcludedUnicodeKeys.Add(Gdk.Key.Super_R);
            ExcludedUnicodeKeys.Add(Gdk.Key.Caps_Lock);
        }

        #region Heartbeat

        /// <summary>
        /// IsRunning is set before the thread starts, so the loop condition holds on entry. The
        /// native handle is passed as the thread argument.
        /// </summary>
        public void StartUpdateProcess()
        {
            IsRunning = true;

            var thread = new Thread(UpdateProcess)
            {
                Priority = ThreadPriority.Highest
            };

            thread.Start(Instance);
        }

        /// <summary>
        /// Runs on the dedicated thread. Each pass waits on the native instance and then processes
        /// pending events into the current buffer. The buffer handle is re-read every pass, so a
        /// buffer swapped by a resize callback is picked up. A result of zero or less ends the
        /// loop.
        /// </summary>
        private void UpdateProcess(object param)
        {
            IntPtr instance = (IntPtr)param;
            
            // If no session is registered, the thread exits without any teardown.
            if (SessionsByInstance == null || SessionsByInstance.Count == 0)
            {
                return;
            }

            RDPSession session = SessionsByInstance[instance];

            while (session.IsRunning)
            {
                Daldevel.Rdp.Native.NativeRdp.WaitForSingleObject(session.Instance);

                var result = Daldevel.Rdp.Native.NativeRdp.CheckEventHandles(session.Instance, session.MemoryBuffer.Handle);

                if (result <= 0)
                {
                    break;
                }
            }

            // IsRunning is still true only when the native side ended the loop. Calling Disconnect
            // then detaches the handlers, just as a caller-initiated stop would.
            if (session.IsRunning)
            {
                Disconnect();
            }

            // Exceptions from the native disconnect and free are swallowed, so the map entry is
            // still removed and the buffer is still disposed. Instance becomes zero only if both
            // calls return normally.
            try
            {
                Daldevel.Rdp.Native.NativeRdp.Disconnect(session.Instance);
                Daldevel.Rdp.Native.NativeRdp.FreeInstance(session.Instance);
                session.Instance = IntPtr.Zero;
            }
            catch
            {
            }

            if (SessionsByInstance.ContainsKey(instance))
            {
                SessionsByInstance.Remove(instance);
            }

            session.MemoryBuffer?.Dispose();
            // Raised last, after native and managed resources are released.
            OnDisconnectionCompleted?.Invoke();
        }

        #endregion
    }
}
