namespace ObneTro
{
    using System;

    /// <summary>
    /// Carries the word the user clicked, and the CSS class of its element, to the handler.
    /// </summary>
    public class UserClickedAWordArgs : EventArgs
    {
        protected string sWord;
        protected string sCssClass;

        public UserClickedAWordArgs(string sWord, string sCssClass)
        {
            this.sWord = sWord;
            this.sCssClass = sCssClass;
        }
        public string Word
        {
            get { return sWord; }
        }
        /// <summary>
        /// "w" for a search-side word, "dW" for a translation-side word.
        /// </summary>
        public string CssClass
        {
            get { return sCssClass; }
        }
    }
    public delegate void UserClickedAWordHandler(object sender, UserClickedAWordArgs e);
}
