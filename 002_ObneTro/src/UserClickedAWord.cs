namespace ObneTro
{
    using System;

    /// <summary>
    /// Carries the word the user clicked to the handler.
    /// </summary>
    public class UserClickedAWordArgs : EventArgs
    {
        protected string sWord;

        public UserClickedAWordArgs(string sWord)
        {
            this.sWord = sWord;
        }
        public string Term
        {
            get { return sWord; }
        }
    }
    public delegate void UserClickedAWordHandler(object sender, UserClickedAWordArgs e);
}
