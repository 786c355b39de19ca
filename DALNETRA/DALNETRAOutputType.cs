/*
 * Output formats for search results, numbered 0 to 5, with -1 meaning no format.
 */
namespace DALNETRA
{
	public enum DALNETRAOutputType
	{
		kULNoOutputType = -1,
		kULPrettyOutput = 0,
		kULRawOutput = 1,
		kULTextOutput = 2,
		kULWebOutput = 3,
		kULIxvorixWebOutput = 4,
		kULXmlOutput = 5
	}
}
