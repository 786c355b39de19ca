using System;
using System.Runtime.InteropServices;
using raltetia.Tools;

namespace ULConjugationTool
{
    /// <summary>
    /// Handler for a click on an infinitive in the list of matches.
    /// </summary>
    public delegate void UserClickedInfinitiveHandler(object sender, UserClickedInfinitiveArgs e);

    /// <summary>
    /// Carries the infinitive the user clicked.
    /// </summary>
    public class UserClickedInfinitiveArgs : EventArgs
    {
        public string Infinitive { get; set; }

        public UserClickedInfinitiveArgs(string infinitive)
        {
            this.Infinitive = infinitive;
        }
    }

    /// <summary>
    /// The page script's window.external: reports clicks on the list of matches.
    /// </summary>
    [ComVisible(true)]
    public class ULConjugationToolJSResponder : JSResponder
    {
        public event UserClickedInfinitiveHandler UserClickedInfinitive;

        public ULConjugationToolJSResponder() : base()
        {
        }

        /// <summary>
        /// Called by the page script's clickMatch with the clicked infinitive.
        /// </summary>
        public void OnUserClickedInfinitive(String infinitive)
        {
            if (UserClickedInfinitive != null)
            {
                UserClickedInfinitive(this, new UserClickedInfinitiveArgs(infinitive));
            }
        }
    }
}
