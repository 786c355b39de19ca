/*
 * A mutable generic two-field holder; features use it for text and type.
 */
using System.Security;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRAPair<T, U>
	{
		public T mFirst;

		public U mSecond;

		public DALNETRAPair(T first, U second)
		{
			this.mFirst = first;
			this.mSecond = second;
		}
	}
}
