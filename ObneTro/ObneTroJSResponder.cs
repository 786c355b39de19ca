using System;
using System.Runtime.InteropServices;

using raltetia.Tools;

namespace ObneTro
{
    /// <summary>
    /// window.external of the dictionary page: raises the page's events for the clicks its script
    /// reports. The base class serves the expired page's Buy and EnterLicense.
    /// </summary>
    [ComVisible(true)]
    public class ObneTroJSResponder : JSResponder
    {
        public event UserClickedAWordHandler UserClickedAWord;
        public event UserRightClickedHandler UserRightClicked;
        public event UserClickedDeleteAdditionHandler UserClickedDeleteAddition;
        public event UserClickedEditAdditionHandler UserClickedEditAddition;

        public ObneTroJSResponder() : base() { }

        /// <summary>
        /// A double-click on a word of class "w" or "dW".
        /// </summary>
        public void OnUserClickedAWord(String word, String cssClass)
        {
            if (UserClickedAWord != null)
            {
                UserClickedAWord(this, new UserClickedAWordArgs(word, cssClass));
            }
        }

        /// <summary>
        /// A right-click on an element, with its text and class.
        /// </summary>
        public void OnUserRightClicked(String word, String cssClass)
        {
            if (UserRightClicked != null)
            {
                UserRightClicked(this, new UserRightClickedArgs(word, cssClass));
            }
        }

        /// <summary>
        /// The delete icon of a user addition: its term ID and 1-based definition ID.
        /// </summary>
        public void OnUserClickedDeleteAddition(uint termID, uint definitionID)
        {
            if (UserClickedDeleteAddition != null)
            {
                UserClickedDeleteAddition(this, new UserAdditionArgs(termID, definitionID));
            }
        }

        /// <summary>
        /// The edit icon of a user addition: its term ID and 1-based definition ID.
        /// </summary>
        public void OnUserClickedEditAddition(uint termID, uint definitionID)
        {
            if (UserClickedEditAddition != null)
            {
                UserClickedEditAddition(this, new UserAdditionArgs(termID, definitionID));
            }
        }
    }
}
