/*
 * Selectors for the XHTML renderer's section labels, passed to setRendererString. kNXHTMLStrings
 * equals the count of values before it, which is 8.
 */
namespace DALNETRA
{
	public enum DALNETRARendererString
	{
		kXHTMLStringEmpty = 0,
		kXHTMLStringPhrases = 1,
		kXHTMLStringSynonyms = 2,
		kXHTMLStringHomonyms = 3,
		kXHTMLStringUsageNote = 4,
		kXHTMLStringEtymology = 5,
		kXHTMLStringAlternateSpelling = 6,
		kXHTMLStringAntonyms = 7,
		kNXHTMLStrings = 8
	}
}
