using System;
using System.Linq;

namespace Client.Views.Controls
{
    /// <summary>
    /// A read-only entry whose progress bar shows how strong a password is (its estimated entropy, full at 128 bits).
    /// Given the password entry, it follows what is typed there.
    /// </summary>
    public class PasswordStrengthEntry : Gtk.Entry
    {
        #region Constants
        private const double STRONG_ENTROPY_BITS = 128;
        #endregion

        #region Variables
        private readonly Gtk.Entry passwordEntry;
        #endregion

        #region Constructors
        public PasswordStrengthEntry(IntPtr raw) : this(raw, null)
        {
        }

        public PasswordStrengthEntry(IntPtr raw, Gtk.Entry passwordEntry) : base(raw)
        {
            this.IsEditable = false;
            this.CanFocus = false;
            this.passwordEntry = passwordEntry;

            if (this.passwordEntry != null)
            {
                this.passwordEntry.Changed += this.OnPasswordChanged;
                this.SetPasswordStrength(this.passwordEntry.Text);
            }
            else
            {
                this.SetPasswordStrength(string.Empty);
            }
        }
        #endregion

        #region Methods
        public void SetPasswordStrength(string password)
        {
            this.ProgressFraction = Math.Min(1.0, GetEntropyBits(password) / STRONG_ENTROPY_BITS);
        }

        /// <summary>
        /// The password's length times the bits of one character drawn from the kinds of characters it uses.
        /// </summary>
        private static double GetEntropyBits(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return 0;
            }

            int poolSize = 0;

            if (password.Any(char.IsLower))
            {
                poolSize += 26;
            }

            if (password.Any(char.IsUpper))
            {
                poolSize += 26;
            }

            if (password.Any(char.IsDigit))
            {
                poolSize += 10;
            }

            if (password.Any(c => c < 128 && !char.IsLetterOrDigit(c)))
            {
                poolSize += 33;
            }

            if (password.Any(c => c >= 128))
            {
                poolSize += 100;
            }

            int distinctCharacters = password.Distinct().Count();
            return Math.Log(poolSize, 2) * Math.Min(password.Length, distinctCharacters * 2);
        }

        private void OnPasswordChanged(object sender, EventArgs e)
        {
            this.SetPasswordStrength(this.passwordEntry.Text);
        }
        #endregion
    }
}
