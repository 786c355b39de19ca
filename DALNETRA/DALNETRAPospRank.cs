/*
 * Part-of-speech ranks from 1 to 8. kULFirstPOSPRank and kULEmptyPOSPRank share the value 1, so
 * they cannot be told apart.
 */
namespace DALNETRA
{
	public enum DALNETRAPospRank
	{
		kULFirstPOSPRank = 1,
		kULEmptyPOSPRank = 1,
		kULPronounRank = 2,
		kULNounRank = 3,
		kULAdjectiveRank = 4,
		kULAdverbRank = 5,
		kULVerbRank = 6,
		kULExpressionRank = 7,
		kULMaxPOSPRank = 8
	}
}
