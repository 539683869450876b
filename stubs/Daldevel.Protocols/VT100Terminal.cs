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
                this.SizeAllocated += (sender, args) => this.OnResized();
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

        /// <summary>
        /// The number of columns or rows that the terminal shows changed.
        /// </summary>
        public event EventHandler Resized;
        #endregion

        #region Properties
        /// <summary>
        /// Whether the output of the session is also written to its log.
        /// </summary>
        public bool PrintOutput { get; set; }

        /// <summary>
        /// The characters a line holds (80 until the terminal has its size).
        /// </summary>
        public int Columns { get; private set; } = 80;

        /// <summary>
        /// The lines shown (24 until the terminal has its size).
        /// </summary>
        public int Rows { get; private set; } = 24;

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

        private void OnResized()
        {
            int columns = this.terminal.ColumnCount;
            int rows = this.terminal.RowCount;
            if (columns <= 0 || rows <= 0 || (columns == this.Columns && rows == this.Rows))
            {
                return;
            }

            this.Columns = columns;
            this.Rows = rows;
            this.Resized?.Invoke(this, EventArgs.Empty);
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
