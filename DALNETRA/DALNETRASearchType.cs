/*
 * Search modes stored in DALNETRASearchOptions.mSearchType, which clear sets to kULStemmedSearch.
 */
namespace DALNETRA
{
	public enum DALNETRASearchType
	{
		kULNoSearchType = 0,
		kULBrowsingSearch = 1,
		kULStemmedSearch = 2,
		kULRegexSearch = 3,
		kULTempBrowsingSearch = 4
	}
}
