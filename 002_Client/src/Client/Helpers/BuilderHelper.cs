using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Localizations;

namespace Client.Helpers
{
    /// <summary>
    /// Builds the windows and views from their Glade files (embedded as "X.glade", X being the class's source file), and walks the widgets they hold.
    /// </summary>
    public static class BuilderHelper
    {
        #region Constants
        private const string GLADE_EXTENSION = ".glade";
        #endregion

        #region Methods
        /// <summary>
        /// A builder holding the Glade file of the given source file: "X.cs" and "X.glade.cs" give "X.glade".
        /// </summary>
        public static Gtk.Builder CreateBuilder([CallerFilePath] string sourceCodeFilePath = "")
        {
            Assembly assembly = typeof(BuilderHelper).Assembly;
            string resourceName = GetResourceName(sourceCodeFilePath);

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException(string.Format("The Glade resource '{0}' is not embedded in {1}.", resourceName, assembly.GetName().Name), resourceName);
                }

                using (var reader = new StreamReader(stream))
                {
                    var builder = new Gtk.Builder();
                    builder.AddFromString(reader.ReadToEnd());
                    return builder;
                }
            }
        }

        public static string GetSourceCodeFilePath([CallerFilePath] string sourceCodeFilePath = "")
        {
            return sourceCodeFilePath;
        }

        /// <summary>
        /// Gives the widget and every widget inside it that has a name of its own (the Glade "name" property) the text that the localization source has for that name;
        /// a widget whose name has no text keeps the text of its Glade file.
        /// </summary>
        public static void Translate(this Gtk.Widget widget)
        {
            if (widget == null)
            {
                return;
            }

            LocalizationSource source = LocalizationService.Source;
            CultureInfo culture = CultureInfo.CurrentUICulture;

            ForEachWidget(widget, w => TranslateWidget(w, source, culture));
        }

        /// <summary>
        /// Leaves the widget and every widget inside it showing their values without letting them be changed.
        /// </summary>
        public static void SetReadOnly(this Gtk.Widget widget)
        {
            ForEachWidget(widget, w =>
            {
                switch (w)
                {
                    case Gtk.Entry entry:
                        entry.IsEditable = false;
                        break;
                    case Gtk.TextView textView:
                        textView.Editable = false;
                        break;
                    case Gtk.ToggleButton _:
                    case Gtk.ComboBox _:
                    case Gtk.Range _:
                    case Gtk.Switch _:
                    case Gtk.FileChooserButton _:
                    case Gtk.ColorButton _:
                    case Gtk.FontButton _:
                        w.Sensitive = false;
                        break;
                    case Gtk.Button button when !(button.Parent is Gtk.ButtonBox):
                        button.Sensitive = false;
                        break;
                }
            });
        }

        private static string GetResourceName(string sourceCodeFilePath)
        {
            string fileName = sourceCodeFilePath ?? string.Empty;
            int separator = fileName.LastIndexOfAny(new[] { '/', '\\' });

            if (separator >= 0)
            {
                fileName = fileName.Substring(separator + 1);
            }

            if (fileName.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                fileName = fileName.Substring(0, fileName.Length - 3);
            }

            if (!fileName.EndsWith(GLADE_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                fileName += GLADE_EXTENSION;
            }

            return fileName;
        }

        private static void ForEachWidget(Gtk.Widget widget, Action<Gtk.Widget> action)
        {
            if (widget == null)
            {
                return;
            }

            action(widget);

            if (widget is Gtk.MenuItem menuItem && menuItem.Submenu != null)
            {
                ForEachWidget(menuItem.Submenu, action);
            }

            if (widget is Gtk.Container container)
            {
                foreach (Gtk.Widget child in container.Children)
                {
                    ForEachWidget(child, action);
                }
            }
        }

        private static void TranslateWidget(Gtk.Widget widget, LocalizationSource source, CultureInfo culture)
        {
            string name = widget.Name;

            if (string.IsNullOrEmpty(name) || name.StartsWith("Gtk", StringComparison.Ordinal))
            {
                return;
            }

            string text = source.GetTranslationWithNull(name, culture);

            if (text != null)
            {
                SetText(widget, text);
            }
        }

        private static void SetText(Gtk.Widget widget, string text)
        {
            switch (widget)
            {
                case Gtk.Window window:
                    window.Title = text;
                    break;
                case Gtk.Label label:
                    label.Text = text;
                    break;
                case Gtk.MenuItem menuItem:
                    menuItem.Label = text;
                    break;
                case Gtk.Button button:
                    button.Label = text;
                    break;
                case Gtk.Frame frame:
                    frame.Label = text;
                    break;
                default:
                    widget.TooltipText = text;
                    break;
            }
        }
        #endregion
    }
}
