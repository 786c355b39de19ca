using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using raltetia;
using raltetia.Tools;
using System.Runtime.InteropServices;

namespace ULWordHuntTool {

    /// <summary>
    /// The JS Responder of the Word Hunt Tool.
    /// 
    /// Adds some functionality not defined in the super-class that is specific to the Word Hunt Tool.
    /// </summary>
    [ComVisible(true)]
    public class ULWordHuntToolJSResponder : JSResponder {

        #region Events

        public event UserClickedAWordHandler UserClickedAWord;
        public event UserRightClickedHandler UserRightClicked;
        public event SearchPrefsCheckboxChangedHandler SearchPrefsCheckboxChanged;

        #endregion

        public ULWordHuntToolJSResponder() : base() { }
        /// <summary>
        /// Called from page script through COM, so the name and string parameters form the contract
        /// with the JavaScript side.
        /// </summary>
        public void OnUserClickedAWord(String word, String cssClass) {

            // The null check keeps a script call harmless when no handler has subscribed yet.
            if (UserClickedAWord != null) {
                UserClickedAWord(this, new UserClickedAWordArgs(word, cssClass));
            }               

        }

        public void OnUserRightClicked() {
            if (UserRightClicked != null) {
                
                UserRightClicked(this, new UserRightClickedArgs());

            }

        }

        /// <summary>
        /// Carries no data; handlers must read the checkbox states back from the page themselves.
        /// </summary>
        public void OnCheckboxChanged() {
            if (SearchPrefsCheckboxChanged != null) {
                SearchPrefsCheckboxChanged(this, EventArgs.Empty);
            }
        }



    }

}
