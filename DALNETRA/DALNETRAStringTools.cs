namespace DALNETRA
{
	/// <summary>
	/// Declares no members. String conversion here uses DALNETRAStringUtilities instead.
	/// </summary>
	public class DALNETRAStringTools
	{
	}
}
