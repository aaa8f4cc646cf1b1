/*
 * Declares the error codes, callback event kinds and native data layouts that FTVSPKControl
 * exchanges with ftvspkapi.dll. The control fills FTVSPKInfo and FTVSPKApiVersion through ref
 * calls, then builds strings from their fixed char arrays. Any error code other than Ok that the
 * native side reports becomes an FTVSPKException. FNVSPKEvents switches on FTVSPKEvents values to
 * decide which public event to raise.
 */
using System;
using System.Runtime.InteropServices;

namespace SelroLix.VSPK
{
	/// <summary>
	/// Error codes.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKErrorCode")]
	public enum FTVSPKErrorCode : uint
	{
		/// <summary>
		/// CreateExceptionAndError returns without throwing only for this code.
		/// </summary>
		[System.ComponentModel.Description("OK")]
		ftvspkErrorOk = 0x00000000,
		[System.ComponentModel.Description("Service is not available. It seems it has not been started successfully or been stopped.")]
		ftvspkErrorServiceUnavailable = 0x00000001,
		[System.ComponentModel.Description("Internal service error.")]
		ftvspkErrorServiceInternalError = 0x00000002,
		[System.ComponentModel.Description("Internal API error.")]
		ftvspkErrorApiInternalError = 0x00000003,
		[System.ComponentModel.Description("Invalid parameter.")]
		ftvspkErrorInvalidParameter = 0x00000004,
		/// <summary>
		/// ApiInit accepts this the same as Ok and still marks the API as initialized.
		/// </summary>
		[System.ComponentModel.Description("API is already initialized.")]
		ftvspkErrorAlreadyInitialized = 0x00000005,
		[System.ComponentModel.Description("Trial period is expired. Program is disabled now.")]
		ftvspkErrorTrialExpired = 0x00000064,
		[System.ComponentModel.Description("Current license key allows to add specified number of virtual ports only.")]
		ftvspkErrorLicenseQuotaExceeded = 0x00000065,
		[System.ComponentModel.Description("Program has detected excess of allowed number of licenses in the network. Program is disabled now.")]
		ftvspkErrorPortLimitExceeded = 0x00000066,
		[System.ComponentModel.Description("There is no object (possible reason: index is too high).")]
		ftvspkErrorNoMoreItems = 0x000000c8,
		[System.ComponentModel.Description("This port (or ports pair) is already exists.")]
		ftvspkErrorPortAlreadyExists = 0x000000c9,
		[System.ComponentModel.Description("There is no such port (or ports pair).")]
		ftvspkErrorNoSuchPort = 0x000000ca,
		[System.ComponentModel.Description("Api version incompatible with service.")]
		ftvspkErrorIncompatibleApiVersion = 0x000000cb,
	}

	/// <summary>
	/// Callback events
	/// </summary>
	[System.ComponentModel.Description("Callback events")]
	public enum FTVSPKEvents : uint
	{
		/// <summary>
		/// These values are implicit, 0 to 3 in declaration order, so reordering them changes which
		/// handler a native event reaches. FNVSPKEvents has no default case, so it ignores any
		/// other value.
		/// </summary>
		ftvspkEventGeneral,
		ftvspkEventPortSettings,
		ftvspkEventAppState,
		ftvspkEventLicense,
	}

	/// <summary>
	/// Contains information about program version and license type.
	/// </summary>
	[System.ComponentModel.Description("Contains information about program version and license type.")]
	[StructLayout(LayoutKind.Sequential)]
		internal struct FTVSPKInfo
	{
		//WCHAR - UnicodeChar(wchar*), unsigned char 2bytes
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] cVersion;
		public FTVSPKLicenseType LicenseType;
		public uint unNumberOfLicenses;
		public uint unNumberOfPorts;
		/// <summary>
		/// The string getters scan the whole array and skip every zero char instead of stopping at
		/// the first one.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
		public char[] cLicensedUser;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
		public char[] cLicensedCompany;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] cExpirationDate;
	}

	/// <summary>
	/// Api version information.
	/// </summary>
	[System.ComponentModel.Description("Api version information.")]
	[StructLayout(LayoutKind.Sequential)]
		internal struct FTVSPKApiVersion
	{
		//WCHAR - UnicodeChar(wchar*), unsigned char 2bytes
		public uint lApiVersion;
		/// <summary>
		/// ApiVersion and RequiredApiVersion stop at the first zero char, unlike the FTVSPKInfo
		/// strings.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] cApiVersion;
	}

}
