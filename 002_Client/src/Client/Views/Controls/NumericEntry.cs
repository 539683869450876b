/*
 * Entry that accepts typed integers only when the resulting text stays between Minimum and
 * Maximum, parsed with the invariant culture.
 */
using System;
using System.Globalization;

namespace Client.Views.Controls {
    public class NumericEntry : Gtk.Entry {
        #region Variables
        private int minimum;
        private int maximum;
        #endregion

        #region Constructors
        public NumericEntry(int minimum, int maximum) {
            Text = "0";
            Visible = true;
            Sensitive = true;
            Alignment = 0.5f;

            this.minimum = minimum;
            // Assigned through the property so the entry width is sized from it. minimum goes to
            // the field, since its setter has no side effect.
            Maximum = maximum;
        }
        #endregion

        #region System.Int32
        /// <summary>
        /// Minimum limit value of the entry.
        /// </summary>
        public int Minimum {
            get => minimum;
            set {
                minimum = value;
            }
        }
        #endregion

        #region System.Int32
        /// <summary>
        /// Maximum limit value of the entry.
        /// </summary>
        public int Maximum {
            get => maximum;
            set {
                maximum = value;
                // Widens the entry to the digit count of the maximum plus two; for example, 65535
                // gives 7 characters.
                WidthChars = value.ToString().Length + 2;
            }
        }
        #endregion

        #region System.Int32
        /// <summary>
        /// Current value of the entry.
        /// </summary>
        public int Value {
            // Text that does not parse, such as an empty entry, reads as 0.
            get => int.TryParse(Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int val) ? val : 0;
            set => Text = value.ToString();
        }
        #endregion

        protected override void OnTextInserted(string new_text, ref int position) {
            // The inserted text must be an integer by itself, and the whole text after insertion
            // must parse and lie within the limits. Otherwise base is not called and the insertion
            // is dropped. With limits 0 to 65535 and text "655", appending "4" gives 6554 and is
            // kept, while appending "99" gives 65599 and is dropped.
            if (int.TryParse(new_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)) {
                if (!int.TryParse(Text.Insert(position, new_text), NumberStyles.Integer, CultureInfo.InvariantCulture, out int val)) {
                    return;
                }

                if (val < minimum || val > maximum) {
                    return;
                }

                base.OnTextInserted(new_text, ref position);
            }
        }
    }
}
