using System;using System.IO;using System.Collections.Generic;using System.Linq;using System.Text;
using DALNETRA;

namespace ULWordHuntTool {

    /// <summary>
    /// Carries the clicked word and the CSS class of the element it came from, as passed up from
    /// the result page script.
    /// </summary>
    public class UserClickedAWordArgs : EventArgs {

        public string Word {get; set;}
        public string CssClass { get; set; }


        public UserClickedAWordArgs(string word, string cssClass) {
            this.Word = word;
            this.CssClass = cssClass;
        }


    }

    public class UserRightClickedArgs : EventArgs {

        public UserRightClickedArgs() { }

    }

    /// <summary>
    /// Handles a click on a word in the results.
    /// </summary>
    public delegate void UserClickedAWordHandler(object sender, UserClickedAWordArgs e);

    /// <summary>
    /// Handles a right click in the results.
    /// </summary>
    public delegate void UserRightClickedHandler(object sender, UserRightClickedArgs e);

    /// <summary>
    /// Handles a change of one of the page's search options.
    /// </summary>
    public delegate void SearchPrefsCheckboxChangedHandler(object sender, EventArgs e);

}
