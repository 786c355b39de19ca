/*
 * Defines platform codes as static unsigned fields assigned once in the static constructor. Code 0
 * means no platform, and codes 1 to 7 name specific platforms. kULNPlatforms is also set to 7.
 * Because these are fields rather than constants, their values exist only after the static
 * constructor runs.
 */
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualC;

namespace DALNETRA
{
	public class DALNETRAPlatform
	{
		public static uint kULNoPlatform;

		public static uint kULNetwork;

		public static uint kULMacintosh;

		public static uint kRalteTia;

		public static uint kULPalm;

		public static uint kULPocketPC;

		public static uint kULSymbian;

		public static uint kULSmartphone;

		public static uint kULNPlatforms;

		public DALNETRAPlatform()
		{
		}

		static DALNETRAPlatform()
		{
			DALNETRAPlatform.kULNPlatforms = 7u;
			DALNETRAPlatform.kULSmartphone = 7u;
			DALNETRAPlatform.kULSymbian = 6u;
			DALNETRAPlatform.kULPocketPC = 5u;
			DALNETRAPlatform.kULPalm = 4u;
			DALNETRAPlatform.kRalteTia = 3u;
			DALNETRAPlatform.kULMacintosh = 2u;
			DALNETRAPlatform.kULNetwork = 1u;
			DALNETRAPlatform.kULNoPlatform = 0u;
		}
	}
}
