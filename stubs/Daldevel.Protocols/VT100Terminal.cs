// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: the VT100 terminal widget that shows a terminal session.
// It holds a VTE terminal (stubs/VteSharp) when libvte-2.91 is installed, else a read-only text view; what the user types
// is handed to the session through Input, a multi-line paste first through MultilineWarning.
using System;
using Gtk;

namespace Daldevel.Protocols
{
    public class VT100Terminal : EventBox
    {
        #region Variables
        private readonly Vte.Terminal terminal;
        private readonly TextView textView;
        #endregion

        #region Constructors
        public VT100Terminal()
        {
            this.CanFocus = true;

            if (Vte.Terminal.IsAvailable)
            {
                this.terminal = new Vte.Terminal { Expand = true, CanFocus = true };
                this.terminal.Commit += this.OnCommit;
                this.Add(this.terminal);
            }
            else
            {
                this.textView = new TextView { Editable = false, Expand = true, WrapMode = WrapMode.Char };
                var scrolledWindow = new ScrolledWindow();
                scrolledWindow.Add(this.textView);
                this.Add(scrolledWindow);
            }
        }
        #endregion

        #region Delegates
        public delegate LogOverwriteResponse LogOverwriteHandler(object sender);

        public delegate (bool, string) MultilineWarningHandler(object sender, string text);
        #endregion

        #region Events
        public event EventHandler<string> Input;

        /// <summary>
        /// Asked before the session log is written over: Yes to overwrite it, No to keep it.
        /// </summary>
        public event LogOverwriteHandler LogOverwrite;

        public event MultilineWarningHandler MultilineWarning;
        #endregion

        #region Properties
        /// <summary>
        /// Whether the output of the session is also written to its log.
        /// </summary>
        public bool PrintOutput { get; set; }

        /// <summary>
        /// Whether the session shown is connected (set by the session).
        /// </summary>
        public bool IsSessionConnected { get; internal set; }

        /// <summary>
        /// The text that the terminal shows now.
        /// </summary>
        public string Text => this.terminal != null ? this.terminal.Text : this.textView?.Buffer.Text ?? string.Empty;
        #endregion

        #region Methods
        public new void GrabFocus()
        {
            if (this.terminal != null)
            {
                this.terminal.GrabFocus();
            }
            else
            {
                this.textView?.GrabFocus();
            }
        }

        /// <summary>
        /// Hands text to the session as if the user had typed it.
        /// </summary>
        public void Send(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                this.Input?.Invoke(this, text);
            }
        }

        /// <summary>
        /// Shows text received from the session.
        /// </summary>
        public void Write(string text)
        {
            GLib.Idle.Add(() =>
            {
                if (this.terminal != null)
                {
                    this.terminal.Feed(text);
                }
                else if (this.textView != null)
                {
                    TextIter end = this.textView.Buffer.EndIter;
                    this.textView.Buffer.Insert(ref end, (text ?? string.Empty).Replace("\r\n", "\n"));
                }

                return false;
            });
        }

        private void OnCommit(object sender, string text)
        {
            if (text != null && text.Length > 1 && text.IndexOf('\n') >= 0 && this.MultilineWarning != null)
            {
                (bool ok, string accepted) = this.MultilineWarning(this, text);

                if (!ok)
                {
                    return;
                }

                text = accepted;
            }

            this.Input?.Invoke(this, text);
        }
        #endregion
    }
}
