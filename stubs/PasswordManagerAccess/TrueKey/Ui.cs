// Stand-in for the PasswordManagerAccess library (True Key): the questions that the sign-in asks the user for its second factor.
namespace PasswordManagerAccess.TrueKey
{
    public abstract class Ui
    {
        public enum Answer
        {
            Cancel,
            Check,
            Resend,
            Email,
            Device0
        }

        public abstract Answer AskToChooseOob(string[] names, string email, Answer[] validAnswers);

        public abstract Answer AskToWaitForEmail(string email, Answer[] validAnswers);

        public abstract Answer AskToWaitForOob(string name, string email, Answer[] validAnswers);
    }
}
