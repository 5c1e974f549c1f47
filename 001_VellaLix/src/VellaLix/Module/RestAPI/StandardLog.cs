/*
 * A serializable log record describing a device, a user and an optional crash. The const groups
 * give values for deviceType, dataType and crashType.
 */
using VellaLix.Utils.Common;
using System;

namespace VellaLix.Module.RestAPI
{
	[Serializable]
	public class StandardLog
	{
		#region Device Type
		/// <summary>
		/// Constants are static, so they never become part of a serialized instance; only the
		/// fields below do.
		/// </summary>
		public const string DeviceTypeWinApp = "WinApp";
		
		public const string DeviceTypeWinSDK = "WinSDK";
		#endregion

		#region Data Type
		public const string DataTypeCrash = "crash";

		public const string DataTypeServerTrigger = "serverTrigger";

		public const string DataTypeUserSubmit = "userSubmit";
		#endregion

		#region Crash Type
		public const string CrashTypeUI = "UI";

		public const string CrashTypeNative = "NATIVE";

		public const string CrashTypeANR = "ANR";

		public const string CrashTYpeSystem = "SYSTEM";
		#endregion

		public string comments;

		public string sn;

		public string userId;

		public string deviceId;

		public string deviceType;

		public string userDisplayName;

		public string deviceDisplayName;

		public string dataType;

		public string account;

		public string number;

		public string softwareVersion;

		public string osVersion;

		public string deviceModel;

		public string crashType;

		public string emailAddr;

		/// <summary>
		/// crashTime is the only numeric field. Every other field is a string that stays null until
		/// assigned.
		/// </summary>
		public long crashTime;

		public string md5;
	}
}
