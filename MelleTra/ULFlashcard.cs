/*
 * A serializable flashcard record: two sides of text, a group name, a review flag, a display
 * order, and the module and language strings it belongs to. Instances are stored as a list in the
 * flashcards data file and filtered by Group and ModuleGroupDisplayName.
 */
using System;

using raltetia;

namespace MelleTra
{
	/// <summary>
	/// BinaryFormatter stores these protected fields by name, so renaming or retyping a field
	/// affects reading files saved earlier.
	/// </summary>
	[Serializable()]
	public class ULFlashcard
	{
        protected string group;
        public string Group {
			get { return group; }
			set { group = value; }
		}

        protected string side1;
        public string Side1 {
			get { return side1; }
			set { side1 = value; }
		}
        
        protected string side2;
        public string Side2 {
			get { return side2; }
			set { side2 = value; }
		}
        
        protected bool needsReview;
        public bool NeedsReview {
			get { return needsReview; }
			set { needsReview = value; }
		}

        protected int displayOrder;
        public int DisplayOrder {
			get { return displayOrder; }
			set { displayOrder = value; }
		}

        /// <summary>
        /// Compared with the language chooser's GroupDisplayName to pick which cards belong to the
        /// selected language.
        /// </summary>
        protected string moduleGroupDisplayName;
        public string ModuleGroupDisplayName {
			get { return moduleGroupDisplayName; }
			set { moduleGroupDisplayName = value; }
		}
        
        protected string ulSearchLanguageString;
        public string ULSearchLanguageString {
			get { return ulSearchLanguageString; }
			set { ulSearchLanguageString = value; }
		}

        protected string ulTranslationLanguageString;
        public string ULTranslationLanguageString {
			get { return ulTranslationLanguageString; }
			set { ulTranslationLanguageString = value; }
		}
		
        /// <summary>
        /// Arguments are positional, and the two language strings come last, after
        /// moduleGroupDisplayName.
        /// </summary>
        public ULFlashcard(string group, string side1, string side2, bool needsReview, int displayOrder, string moduleGroupDisplayName, string ulSearchLangString, string ulTranslationLangString)
        {
            this.ulSearchLanguageString = ulSearchLangString;
            this.ulTranslationLanguageString = ulTranslationLangString;
			this.group = group;
			this.side1 = side1;
			this.side2 = side2;
			this.needsReview = needsReview;
			this.displayOrder = displayOrder;
			this.moduleGroupDisplayName = moduleGroupDisplayName;
		}
	}
}
