using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Client.Windows.PasswordGenerator
{
    /// <summary>
    /// Generates a random password of the chosen length from the chosen kinds of characters, keeping to a password complexity when one is given.
    /// </summary>
    public class PasswordGeneratorWindow : BaseModalDialog
    {
        #region Constants

        private const string UPPERCASE_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string LOWERCASE_CHARS = "abcdefghijklmnopqrstuvwxyz";
        private const string DIGIT_CHARS = "0123456789";
        private const string SYMBOL_CHARS = "!@#$%^&*()-_=+[]{};:,.<>/?~";
        private const int DEFAULT_LENGTH = 16;
        private const int MAX_LENGTH = 256;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnSelect;
        [Builder.Object] private readonly CheckButton chkDigits;
        [Builder.Object] private readonly CheckButton chkLowercase;
        [Builder.Object] private readonly CheckButton chkSymbols;
        [Builder.Object] private readonly CheckButton chkUppercase;
        [Builder.Object] private readonly SpinButton spnLength;
        [Builder.Object] private readonly Entry txtPassword;

        private readonly PasswordComplexity complexity;

        #endregion

        #region Constructor

        public PasswordGeneratorWindow(bool withSelectButton, PasswordComplexity complexity) : this(withSelectButton, complexity, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorWindow(bool withSelectButton, PasswordComplexity complexity, Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.complexity = complexity ?? new PasswordComplexity();
            this.btnSelect.Visible = withSelectButton;

            int minimumLength = Math.Max(1, this.complexity.MinimumLengthCount);
            int requiredLength = this.complexity.MinimumUpperCaseCount + this.complexity.MinimumLowerCaseCount + this.complexity.MinimumNumericCount + this.complexity.MinimumSymbolCount;
            this.spnLength.SetRange(Math.Max(minimumLength, requiredLength), MAX_LENGTH);
            this.spnLength.SetIncrements(1, 4);
            this.spnLength.Value = Math.Max(DEFAULT_LENGTH, Math.Max(minimumLength, requiredLength));

            this.chkUppercase.Active = true;
            this.chkLowercase.Active = true;
            this.chkDigits.Active = true;
            this.chkSymbols.Active = this.complexity.MinimumSymbolCount > 0;

            this.chkUppercase.Sensitive = this.complexity.MinimumUpperCaseCount == 0;
            this.chkLowercase.Sensitive = this.complexity.MinimumLowerCaseCount == 0;
            this.chkDigits.Sensitive = this.complexity.MinimumNumericCount == 0;
            this.chkSymbols.Sensitive = this.complexity.MinimumSymbolCount == 0;

            this.Generate();
        }

        #endregion

        #region Properties

        public string SelectedPassword { get; private set; } = string.Empty;

        #endregion

        #region Methods

        private void Generate()
        {
            var sets = new List<Tuple<string, int>>();
            AddSet(sets, this.chkUppercase.Active, UPPERCASE_CHARS, this.complexity.MinimumUpperCaseCount);
            AddSet(sets, this.chkLowercase.Active, LOWERCASE_CHARS, this.complexity.MinimumLowerCaseCount);
            AddSet(sets, this.chkDigits.Active, DIGIT_CHARS, this.complexity.MinimumNumericCount);
            AddSet(sets, this.chkSymbols.Active, SYMBOL_CHARS, this.complexity.MinimumSymbolCount);

            this.btnSelect.Sensitive = sets.Count > 0;

            if (sets.Count == 0)
            {
                this.txtPassword.Text = string.Empty;
                return;
            }

            this.txtPassword.Text = GeneratePassword(this.spnLength.ValueAsInt, sets);
        }

        private static void AddSet(List<Tuple<string, int>> sets, bool active, string chars, int minimumCount)
        {
            if (active || minimumCount > 0)
            {
                sets.Add(Tuple.Create(chars, Math.Max(1, minimumCount)));
            }
        }

        private static string GeneratePassword(int length, List<Tuple<string, int>> sets)
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                var chars = new List<char>();

                foreach (Tuple<string, int> set in sets)
                {
                    for (int i = 0; i < set.Item2; i++)
                    {
                        chars.Add(set.Item1[NextInt(rng, set.Item1.Length)]);
                    }
                }

                string pool = string.Concat(sets.Select(s => s.Item1));

                while (chars.Count < length)
                {
                    chars.Add(pool[NextInt(rng, pool.Length)]);
                }

                for (int i = chars.Count - 1; i > 0; i--)
                {
                    int j = NextInt(rng, i + 1);
                    char swap = chars[i];
                    chars[i] = chars[j];
                    chars[j] = swap;
                }

                return new string(chars.ToArray());
            }
        }

        private static int NextInt(RandomNumberGenerator rng, int exclusiveMaximum)
        {
            var bytes = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)exclusiveMaximum);
            uint value;

            do
            {
                rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            }
            while (value >= limit);

            return (int)(value % (uint)exclusiveMaximum);
        }

        #endregion

        #region UI Events

        private void OnBtnCloseClicked(object sender, EventArgs args)
        {
            this.SelectedPassword = string.Empty;
            this.Respond(ResponseType.Close);
            this.Hide();
        }

        private void OnBtnCopyClicked(object sender, EventArgs args)
        {
            Clipboard.Get(Gdk.Selection.Clipboard).Text = this.txtPassword.Text;
        }

        private void OnBtnGenerateClicked(object sender, EventArgs args)
        {
            this.Generate();
        }

        private void OnBtnSelectClicked(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtPassword.Text))
            {
                return;
            }

            this.SelectedPassword = this.txtPassword.Text;
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        #endregion
    }
}
