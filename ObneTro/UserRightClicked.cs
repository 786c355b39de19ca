namespace ObneTro
{
    using System;

    /// <summary>
    /// Carries the word of a right click and the CSS class of its element.
    /// </summary>
    public class UserRightClickedArgs : EventArgs
    {
        protected string sWord;
        protected string sCssClass;
        public UserRightClickedArgs(string sWord, string sCssClass)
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
    public delegate void UserRightClickedHandler(object sender, UserRightClickedArgs e);
}
