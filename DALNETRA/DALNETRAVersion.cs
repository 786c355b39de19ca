/*
 * Defines version limits, version bit masks and magic numbers as static fields set in the static
 * constructor. The overall version mask equals the sum of the major, minor and subminor masks:
 * 4026531840 + 251658240 + 15728640 = 4293918720. For both ULD and ULC, the current version equals
 * the allowed maximum, 1610612736, and the minimum is 1409286144. Separately, the current major
 * version number is 6.
 */
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualC;

namespace DALNETRA
{
	public class DALNETRAVersion
	{
		public static uint kULCurrentMajorVersionNumber;

		public static uint kULMinAllowedULDVersion;

		public static uint kULMaxAllowedULDVersion;

		public static uint kULCurrentULDVersion;

		public static uint kULMinAllowedULCVersion;

		public static uint kULMaxAllowedULCVersion;

		public static uint kULCurrentULCVersion;

		public static uint kULVersionMask;

		public static uint kULMajorVersionMask;

		public static uint kULMinorVersionMask;

		public static uint kULSubminorVersionMask;

		public static uint kULDMagicNumber;

		public static ushort kULCMagicNumber;

		public DALNETRAVersion()
		{
		}

		static DALNETRAVersion()
		{
			DALNETRAVersion.kULCMagicNumber = 56026;
			DALNETRAVersion.kULDMagicNumber = 3233873902u;
			DALNETRAVersion.kULSubminorVersionMask = 15728640u;
			DALNETRAVersion.kULMinorVersionMask = 251658240u;
			DALNETRAVersion.kULMajorVersionMask = 4026531840u;
			DALNETRAVersion.kULVersionMask = 4293918720u;
			DALNETRAVersion.kULCurrentULCVersion = 1610612736u;
			DALNETRAVersion.kULMaxAllowedULCVersion = 1610612736u;
			DALNETRAVersion.kULMinAllowedULCVersion = 1409286144u;
			DALNETRAVersion.kULCurrentULDVersion = 1610612736u;
			DALNETRAVersion.kULMaxAllowedULDVersion = 1610612736u;
			DALNETRAVersion.kULMinAllowedULDVersion = 1409286144u;
			DALNETRAVersion.kULCurrentMajorVersionNumber = 6u;
		}
	}
}
