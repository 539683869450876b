using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Windows
{
    /// <summary>
    /// Edits the security questions of a web entry and their answers; OK keeps them in the entry.
    /// </summary>
    public class WebDataEntrySecurityQuestionsWindow : BaseModalDialog
    {
        #region Constants

        private const int COLUMN_QUESTION = 0;
        private const int COLUMN_ANSWER = 1;

        #endregion

        #region Variables

        [Builder.Object] private readonly TreeView tvQuestions;
        [Builder.Object] private readonly ListStore storeQuestions;
        [Builder.Object] private readonly CellRendererText rendererQuestion;
        [Builder.Object] private readonly CellRendererText rendererAnswer;
        [Builder.Object] private readonly Button btnAdd;
        [Builder.Object] private readonly Button btnRemove;
        [Builder.Object] private readonly Button btnOk;

        private readonly Connection connection;
        private readonly bool isViewMode;

        #endregion

        #region Constructor

        public WebDataEntrySecurityQuestionsWindow(Connection connection, bool isViewMode) : this(connection, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private WebDataEntrySecurityQuestionsWindow(Connection connection, bool isViewMode, Builder builder) : base(builder.GetRawOwnedObject("WebDataEntrySecurityQuestionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.isViewMode = isViewMode;

            foreach (WebSecurityQuestion question in connection.DataEntry.WebSecurityQuestions ?? new WebSecurityQuestion[0])
            {
                this.storeQuestions.AppendValues(question.Question ?? string.Empty, question.Answer ?? string.Empty);
            }

            this.rendererQuestion.Editable = this.rendererAnswer.Editable = !isViewMode;
            this.btnAdd.Sensitive = this.btnOk.Sensitive = !isViewMode;
            this.btnRemove.Sensitive = false;
        }

        #endregion

        #region UI Events

        private void OnAdd(object sender, EventArgs args)
        {
            TreeIter iter = this.storeQuestions.AppendValues(string.Empty, string.Empty);
            this.tvQuestions.SetCursor(this.storeQuestions.GetPath(iter), this.tvQuestions.GetColumn(COLUMN_QUESTION), true);
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (this.tvQuestions.Selection.GetSelected(out TreeIter iter))
            {
                this.storeQuestions.Remove(ref iter);
            }
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.btnRemove.Sensitive = !this.isViewMode && this.tvQuestions.Selection.CountSelectedRows() > 0;
        }

        private void OnQuestionEdited(object sender, EditedArgs args)
        {
            this.SetText(args.Path, COLUMN_QUESTION, args.NewText);
        }

        private void OnAnswerEdited(object sender, EditedArgs args)
        {
            this.SetText(args.Path, COLUMN_ANSWER, args.NewText);
        }

        private void OnOk(object sender, EventArgs args)
        {
            var questions = new List<WebSecurityQuestion>();

            this.storeQuestions.Foreach((model, path, iter) =>
            {
                var question = model.GetValue(iter, COLUMN_QUESTION) as string;

                if (!string.IsNullOrWhiteSpace(question))
                {
                    questions.Add(new WebSecurityQuestion { Question = question, Answer = model.GetValue(iter, COLUMN_ANSWER) as string });
                }

                return false;
            });

            this.connection.DataEntry.WebSecurityQuestions = questions.ToArray();
            this.Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
        }

        #endregion

        #region Methods

        private void SetText(string path, int column, string text)
        {
            if (this.storeQuestions.GetIter(out TreeIter iter, new TreePath(path)))
            {
                this.storeQuestions.SetValue(iter, column, text ?? string.Empty);
            }
        }

        #endregion
    }
}
