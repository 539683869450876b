/*
 * Lets the user choose keywords from a checkable list and add new ones. The list starts with the
 * entry's own keywords already checked, followed unchecked by the engine's default tags and,
 * unless editing a data source, the keywords of every loaded connection. Raw keyword strings are
 * split by REGEX, and IsKeywordPresent keeps each keyword to a single row. The search box hides
 * rows through filterKeywords, and the caller reads the checked rows back through
 * SelectedKeywords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class AddKeywordWindow : BaseModalDialog
    {
        /// <summary>
        /// Matches either a double-quoted phrase or a run of non-space characters, so `web "my
        /// server" db` yields `web`, `"my server"` and `db`; AddToTagsList then strips the quotes,
        /// giving `my server`.
        /// </summary>
        private const String REGEX = "[\\\"].+?[\\\"]|[^ ]+";
        private const Int32 MODEL_COLUMN_SELECTED = 0;
        private const Int32 MODEL_COLUMN_KEYWORD = 1;
        [Builder.Object]
        private readonly SearchEntry txtSearch;
        [Builder.Object]
        private readonly TreeView treeKeywords;
        [Builder.Object]
        private readonly ListStore storeKeywords;
        [Builder.Object]
        private readonly TreeModelFilter filterKeywords;
        [Builder.Object]
        private readonly Entry txtKeyword;

        public AddKeywordWindow(String keywords, Boolean isDataSource = false) : this(keywords, isDataSource, BuilderHelper.CreateBuilder())
        {
        }

        private AddKeywordWindow(String keywords, Boolean isDataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.treeKeywords.Columns[0].Title = UIResources.gbKeyword;

            // The search is case-insensitive because both sides are upper-cased; rows with a null
            // keyword are hidden.
            this.filterKeywords.VisibleFunc = (model, iter) => ((string)model.GetValue(iter, MODEL_COLUMN_KEYWORD))?.ToUpper().Contains(txtSearch.Text.ToUpper()) ?? false;

            // The entry's own keywords go in first and checked, so a duplicate found later among
            // the defaults or other connections is skipped and cannot add an unchecked copy.
            this.AddToTagsList(keywords, true);

            this.AddToTagsList(EngineCurrencyManager.CurrentUIEngine.DataSourceSettings.DefaultTags, false);

            if (!isDataSource)
            {
                ConnectionManager.Connections.ForEach(c => this.AddToTagsList(c.MetaInformation.Keywords, false));
            }
        }

        public List<String> SelectedKeywords
        {
            get
            {
                var keywords = new List<String>();
                // Returning false from the callback keeps Foreach walking every row, so all
                // checked keywords are collected in store order.
                this.storeKeywords.Foreach((model, path, iter) =>
                {
                    if ((bool)model.GetValue(iter, MODEL_COLUMN_SELECTED))
                    {
                        keywords.Add((String)model.GetValue(iter, MODEL_COLUMN_KEYWORD));
                    }
                    return false;
                });
                return keywords;
            }
        }

        private void AddToTagsList(String rawKeywords, Boolean selected)
        {
            // Blank tokens, such as `""` which becomes empty once its quotes are removed, are
            // dropped by the whitespace check below.
            foreach (var k in Regex.Matches(rawKeywords, REGEX).Cast<Match>().Select(m => m.Value.Replace("\"", String.Empty)).ToArray())
            {
                if (!this.IsKeywordPresent(k) && !String.IsNullOrWhiteSpace(k))
                {
                    this.storeKeywords.AppendValues(selected, k);
                }
            }
        }

        private Boolean IsKeywordPresent(String keyword)
        {
            var exists = false;
            // The assignment's value is the callback's return, so Foreach stops on the first
            // exact, case-sensitive match and leaves exists true; with no match it ends false.
            this.storeKeywords.Foreach((model, path, iter) => exists = (String)model.GetValue(iter, MODEL_COLUMN_KEYWORD) == keyword);
            return exists;
        }

        private void OnAddKeyword(object sender, EventArgs args)
        {
            if (String.IsNullOrWhiteSpace(this.txtKeyword.Text))
            {
                return;
            }

            // Quotes are rejected because AddToTagsList uses them to delimit multi-word keywords.
            if (this.txtKeyword.Text.Contains("\""))
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.TheXCharacterIsNotSupported, "\""));
                return;
            }

            if (IsKeywordPresent(this.txtKeyword.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheKeywordIsAlreadyPresentInTheList);

                return;
            }

            // The new keyword is added already checked, so it appears in SelectedKeywords without
            // another click.
            this.storeKeywords.AppendValues(true, this.txtKeyword.Text);

            this.txtKeyword.Text = String.Empty;

            // Refilter runs the new row through the current search text; otherwise its visibility
            // could disagree with the filter.
            this.filterKeywords.Refilter();

        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.filterKeywords.Refilter();
        }

        private void OnToggle(object sender, ToggledArgs args)
        {
            // The toggled path is resolved against storeKeywords, and the handler does nothing
            // when it does not resolve to a row.
            if (!this.storeKeywords.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            this.storeKeywords.SetValue(iter, MODEL_COLUMN_SELECTED, !(bool)this.storeKeywords.GetValue(iter, MODEL_COLUMN_SELECTED));
        }
    }
}
