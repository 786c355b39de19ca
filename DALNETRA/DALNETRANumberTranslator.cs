/*
 * Declares a public class with no members, holding no state.
 */
using System.Security;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRANumberTranslator
	{
	}
}
