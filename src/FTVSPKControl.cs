using System;

using System.Runtime.InteropServices;

namespace SelroLix.VSPK
{
	/// <summary>
	/// FTVSPKException class.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKControl exception class")]
	public class FTVSPKException : System.Exception
	{
		/// <summary>
		/// ErrorMessage returns the same string that is handed to the base Message.
		/// </summary>
		private FTVSPKErrorCode FErrorCode;
		private string FErrorMessage;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exclude/>
		public FTVSPKException(FTVSPKErrorCode FTErrorCode, string FTErrorMessage)
			: base(FTErrorMessage)
		{
			FErrorCode = FTErrorCode;
			FErrorMessage = FTErrorMessage;
		}

		/// <summary>
		/// FTVSPKControl error code.
		/// </summary>
		public FTVSPKErrorCode ErrorCode
		{
			get { return FErrorCode; }
		}

		/// <summary>
		/// FTVSPKControl error message.
		/// </summary>
		public string ErrorMessage
		{
			get { return FErrorMessage; }
		}
	}

	/// <summary>
	/// Main controlling class.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKControl class")]
	[System.Drawing.ToolboxBitmap(typeof(SelroLix.VSPK.FTVSPKControl), "vspk-16")]
	public class FTVSPKControl : System.ComponentModel.Component
	{
		#region API functions members

		/// <summary>
		/// Cdecl here must match how the native side calls the event function, or the stack is left
		/// unbalanced after each callback.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void LPFNVSPKEVENTS(FTVSPKEvents Event,
			IntPtr ulValue, IntPtr Context);

		/// <summary>
		/// Kept in a field for the life of the component because native code holds only the
		/// function pointer made from this delegate. If the delegate were collected, a later
		/// callback would jump into a freed thunk.
		/// </summary>
		private LPFNVSPKEVENTS lpFnVspkEvents;

		private bool bApiInitialized;

		/// <summary>
		/// Every import uses Cdecl to match the native exports. Failure detail is read with
		/// FtVspkGetLastError, not Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern FTVSPKErrorCode FtVspkApiInit(LPFNVSPKEVENTS lpfnOnEvent,
			IntPtr Context);


		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkApiUninit(IntPtr Context);


		/// <summary>
		/// A bool return marshals as a 4-byte Win32 BOOL. False means failure, and the reason comes
		/// from FtVspkGetLastError.
		/// </summary>
		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkGetInfo(ref FTVSPKInfo lpInfo);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkEnumPhysical(ref uint lpunPortsCount);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern FTVSPKErrorCode FtVspkGetLastError();

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkGetPhysical(uint unIndex,
			ref uint lpunPortNo);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkEnumPairs(ref uint lpunPairsCount);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkGetPair(uint unIndex,
			ref uint lpunPortNo1, ref uint lpunPortNo2);

		[DllImport("ftvspkapi.dll",
			SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkGetPairInfo(uint unPortNo1,
			uint unPortNo2, ref FTVSPKPairInfoStruct lpPairInfo);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkSetPair(uint unPortNo1,
			uint unPortNo2);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkSetPairEx(
			ref FTVSPKPairStruct lpPair);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkSetLoopback(uint unPortNo);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkRemovePair(uint unPortNo1,
			uint unPortNo2);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkRemoveLoopback(uint unPortNo);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkRemoveAll();

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkEnable(bool bEnable);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkIsEnabled(ref bool Enabled);

		/// <summary>
		/// The buffer receives wide characters and the return value is used as a character count.
		/// </summary>
		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern uint FtVspkGetErrorMessageW(
			FTVSPKErrorCode ErrorCode, IntPtr ErrorMessage,
			uint MessageLength);

		[DllImport("ftvspkapi.dll",
			 SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkApplyTextKey(
			[MarshalAs(UnmanagedType.LPWStr)] string Key,
			ref FTVSPKLicenseKeyStatus KeyStatus);


		[DllImport("ftvspkapi.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkGetApiVersion(
			ref FTVSPKApiVersion ver);

		[DllImport("ftvspkapi.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool FtVspkGetRequiredApiVersion(
			ref FTVSPKApiVersion ver);

		#endregion

		#region Event delegates
		/// <summary>
		/// General change of virtual ports occured.
		/// </summary>
		public delegate void _ONGENERAL();
		public event _ONGENERAL OnGeneral;

		/// <summary>
		/// Port settings have been changed.
		/// </summary>
		/// <param name="PortInfo">Port settings</param>
		public delegate void _ONPORTSETINGS(
			FTVSPKPortInfo PortInfo);

		/// <summary>
		/// State of application has been changed.
		/// </summary>
		/// <param name="AppState">Appkication state</param>
		public delegate void _ONAPPSTATE(FTVSPKProgramState AppState);
		public event _ONAPPSTATE OnAppState;

		/// <summary>
		/// Raised with an FTVSPKPortInfo built from the native port settings.
		/// </summary>
		public event _ONPORTSETINGS OnPortSettings;

		/// <summary>
		/// License state has been changed.
		/// </summary>
		public delegate void _ONLICENSE();
		public event _ONLICENSE OnLicense;
		#endregion

		#region Inner Functions
		private bool ApiInit()
		{
			if (!bApiInitialized)
			{
				// Context is this component's IUnknown pointer. The static callback turns it back
				// into this instance.
				IntPtr pManaged = Marshal.GetIUnknownForObject(this);

				// Ok and AlreadyInitialized both count as success, so a component created while
				// the API is already initialized still marks itself initialized and gets no error.
				switch (FtVspkApiInit(lpFnVspkEvents, pManaged))
				{
					case FTVSPKErrorCode.ftvspkErrorOk:
					case FTVSPKErrorCode.ftvspkErrorAlreadyInitialized:
						break;
					default:
						// A failed init keeps no context, so its reference is released. Throws
						// unless the last error reads Ok, so an init failure normally surfaces as
						// an FTVSPKException from the constructor.
						Marshal.Release(pManaged);
						CreateExceptionAndError(FtVspkGetLastError());
						return false;
				}

				bApiInitialized = true;
			}

			return true;
		}

		private void ApiUninit()
		{
			// The flag is cleared only when the native uninit reports success; on failure it stays
			// set. Only then is the reference that ApiInit handed to the native side released.
			if (bApiInitialized)
			{
				IntPtr pManaged = Marshal.GetIUnknownForObject(this);
				if (FtVspkApiUninit(pManaged))
				{
					bApiInitialized = false;
					Marshal.Release(pManaged);
				}
				Marshal.Release(pManaged);
			}
		}
		#endregion

		#region Overrides of Component
		public FTVSPKControl()
		{
			bApiInitialized = false;
			lpFnVspkEvents = new LPFNVSPKEVENTS(FNVSPKEvents);			

			// At design time the native API is never initialized. The flag was just set false, so
			// ApiUninit returns without a native call.
			if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
			{
				ApiUninit();
				return;
			}

			// The return value is ignored because a failure has already surfaced as an exception
			// from ApiInit.
			ApiInit();
		}

		~FTVSPKControl()
		{
			// Dispose suppresses this finalizer, so it uninitializes only a component that was
			// never disposed.
			ApiUninit();
		}

		/// <summary>
		/// Uninitializes the native API, so the kit's events stop reaching this component.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			ApiUninit();
			base.Dispose(disposing);
		}
		#endregion

		#region Event functions
		/// <summary>
		/// Static, so the callback carries no hidden instance; the instance comes only from
		/// Context. An event without subscribers returns before ulValue is read, and event values
		/// not listed here are ignored.
		/// </summary>
		private static void FNVSPKEvents(FTVSPKEvents Event,
			IntPtr ulValue, IntPtr Context)
		{
			// Context must be the pointer passed to FtVspkApiInit. Any other object here makes the
			// cast throw inside the callback.
			FTVSPKControl pMyControl = (FTVSPKControl)Marshal.GetObjectForIUnknown(Context);

			switch (Event)
			{
				case FTVSPKEvents.ftvspkEventGeneral:
					if (pMyControl.OnGeneral == null)
						return;

					Fire(pMyControl.OnGeneral, true);
					break;

				case FTVSPKEvents.ftvspkEventAppState:
					if (pMyControl.OnAppState == null)
						return;

					// For this event ulValue points to a native FTVSPK_PROGRAMSTATE. A null
					// pointer drops the event without calling any handler.
					if (ulValue != IntPtr.Zero)
					{
						// The native struct is copied into managed memory before handlers run, so
						// they never touch the pointer after the callback returns.
						FTVSPK_PROGRAMSTATE FTState =
							(FTVSPK_PROGRAMSTATE)Marshal.PtrToStructure(ulValue,
							typeof(FTVSPK_PROGRAMSTATE));

						FTVSPKProgramState retObj
							= new FTVSPKProgramState(ref FTState);

						Fire(pMyControl.OnAppState,
							true, retObj);
					}
					break;

				case FTVSPKEvents.ftvspkEventLicense:
					if (pMyControl.OnLicense == null)
						return;

					Fire(pMyControl.OnLicense, true);
					break;

				case FTVSPKEvents.ftvspkEventPortSettings:
					if (pMyControl.OnPortSettings == null)
						return;
					// Same rule as the app-state event: a null pointer means OnPortSettings is not
					// raised.
					if (ulValue != IntPtr.Zero)
					{
						FTVSPK_PORTSETTINGS FTSettings =
							(FTVSPK_PORTSETTINGS)Marshal.PtrToStructure(ulValue,
							typeof(FTVSPK_PORTSETTINGS));

						FTVSPKPortInfo retObj
							= new FTVSPKPortInfo(ref FTSettings);

						Fire(pMyControl.OnPortSettings,
							true, retObj);
					}

					break;
			}
		}

		/// <summary>
		/// Calls every subscriber in turn on the calling thread. If its own target implements
		/// ISynchronizeInvoke and reports InvokeRequired, Invoke blocks until that thread has run
		/// the handler. An exception from a handler called through DynamicInvoke arrives wrapped in
		/// TargetInvocationException and stops the remaining handlers.
		/// </summary>
		public static void Fire(Delegate del, bool async, params object[] args)
		{
			if (del == null) return;
			Delegate[] list = del.GetInvocationList();
			if (null == list || list.Length == 0) return;
			for (int i = 0; i < list.Length; i++)
			{
				Delegate handler = list[i];
				System.ComponentModel.ISynchronizeInvoke target = null;
				// A target that is not ISynchronizeInvoke makes the cast throw. That exception is
				// caught and treated as no target, so the handler is called directly.
				try { target = (System.ComponentModel.ISynchronizeInvoke)handler.Target; }
				catch { target = null; }
				if (target == null || !target.InvokeRequired)
				{
					handler.DynamicInvoke(args);
				}
				else
				{
					target.Invoke(handler, args);
				}
			}
		}

		#endregion

		#region Controlling functions

		/// <summary>
		/// Refreshes information about physical serial ports (or third-party virtual serial ports) and returns their number.
		/// </summary>
		[System.ComponentModel.Description("Refreshes information about physical serial ports (or third-party virtual serial ports) and returns their number.")]
		public uint EnumPhysical()
		{
			uint p = 0;
			// Failure throws; 0 comes back here only when the last error reads Ok, so a 0 result
			// on its own does not prove the list is empty.
			if (!FtVspkEnumPhysical(ref p))
			{
				CreateExceptionAndError(FtVspkGetLastError());
				return 0;
			}
			return p;
		}


		/// <summary>
		/// Retrieves information about physical serial port by index.
		/// </summary>
		[System.ComponentModel.Description("Retrieves information about physical serial port by index.")]
		public uint GetPhysical(uint Index)
		{
			uint p = 0;
			// The port number stays 0 when the call fails without a non-Ok last error.
			if (!FtVspkGetPhysical(Index, ref p))
				CreateExceptionAndError(FtVspkGetLastError());

			return p;
		}


		/// <summary>
		/// Refreshes information about virtual serial port pairs and returns their number.
		/// To receive information about each virtual serial port pair, use GetPair and GetPairInfo.
		/// </summary>
		[System.ComponentModel.Description("Refreshes information about virtual serial port pairs and returns their number. To receive information about each virtual serial port pair, use GetPair and GetPairInfo.")]
		public uint EnumPairs()
		{
			uint p = 0;
			if (!FtVspkEnumPairs(ref p))
				CreateExceptionAndError(FtVspkGetLastError());

			return p;
		}


		/// <summary>
		/// Retrieves the virtual serial port numbers in the pair by index.
		/// </summary>
		[System.ComponentModel.Description("Retrieves the virtual serial port numbers in the pair by index.")]
		public void GetPair(uint Index, ref uint PortNo1, ref uint PortNo2)
		{
			if (!FtVspkGetPair(Index, ref PortNo1, ref PortNo2))
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Retrieves detailed information about virtual serial port pair.
		/// </summary>
		[System.ComponentModel.Description("Retrieves detailed information about virtual serial port pair.")]
		public void GetPairInfo(uint PortNo1, uint PortNo2,
			ref FTVSPKPairInfo PairInfo)
		{
			// A null PairInfo makes this a no-op, with no native call and no exception. The
			// caller's object, including its existing Pair, is filled in place; the reference
			// itself is never replaced.
			if (PairInfo != null)
			{
				FTVSPKPairInfoStruct FTstruct = new FTVSPKPairInfoStruct();

				if (!FtVspkGetPairInfo(PortNo1, PortNo2, ref FTstruct))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return;
				}

				PairInfo.FEnabled = FTstruct.bEnabled;
				PairInfo.FOpened1 = FTstruct.bOpened1;
				PairInfo.FOpened2 = FTstruct.bOpened2;
				PairInfo.FOverlapped1 = FTstruct.bOverlapped1;
				PairInfo.FOverlapped2 = FTstruct.bOverlapped2;
				PairInfo.FPid1 = FTstruct.dwPid1;
				PairInfo.FPid2 = FTstruct.dwPid2;

				PairInfo.FPair.BitrateEmulation = FTstruct.Pair.bBitrateEmulation;
				PairInfo.FPair.DtrToDcd = FTstruct.Pair.bDtrToDcd;
				PairInfo.FPair.DtrToRi = FTstruct.Pair.bDtrToRi;
				PairInfo.FPair.Pinout = FTstruct.Pair.Pinout;
				PairInfo.FPair.PortNo1 = FTstruct.Pair.unPortNo1;
				PairInfo.FPair.PortNo2 = FTstruct.Pair.unPortNo2;
			}
		}


		/// <summary>
		/// Creates virtual serial ports pair with default settings.
		/// If the pair already exists, it overrides it's settings.
		/// </summary>
		[System.ComponentModel.Description("Creates virtual serial ports pair with default settings. If the pair already exists, it overrides it's settings.")]
		public void SetPair(uint PortNo1, uint PortNo2)
		{
			if (!FtVspkSetPair(PortNo1, PortNo2))
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Creates virtual serial ports pair.
		/// If the pair already exists, it overrides pair's settings.
		/// </summary>
		[System.ComponentModel.Description("Creates virtual serial ports pair. If the pair already exists, it overrides pair's settings.")]
		public void SetPairEx(ref FTVSPKPair Pair)
		{
			// A null Pair is ignored without error. The native call gets a copy, so nothing it
			// writes into FTPair reaches Pair.
			if (Pair != null)
			{
				FTVSPKPairStruct FTPair = new FTVSPKPairStruct();

				FTPair.bBitrateEmulation = Pair.BitrateEmulation;
				FTPair.bDtrToDcd = Pair.DtrToDcd;
				FTPair.bDtrToRi = Pair.DtrToRi;
				FTPair.Pinout = Pair.Pinout;
				FTPair.unPortNo1 = Pair.PortNo1;
				FTPair.unPortNo2 = Pair.PortNo2;

				if (!FtVspkSetPairEx(ref FTPair))
					CreateExceptionAndError(FtVspkGetLastError());
			}
		}


		/// <summary>
		/// Creates virtual serial plug with default settings.
		/// If the loopback plug already exists, it overrides it's settings.
		/// </summary>
		[System.ComponentModel.Description("Creates virtual serial plug with default settings. If the loopback plug already exists, it overrides it's settings.")]
		public void SetLoopback(uint PortNo)
		{
			if (!FtVspkSetLoopback(PortNo))
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Removes virtual serial ports pair.
		/// </summary>
		[System.ComponentModel.Description("Removes virtual serial ports pair.")]
		public void RemovePair(uint PortNo1, uint PortNo2)
		{
			if (!FtVspkRemovePair(PortNo1, PortNo2))
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Removes virtual serial plug.
		/// </summary>
		[System.ComponentModel.Description("Removes virtual serial plug.")]
		public void RemoveLoopback(uint PortNo)
		{
			if (!FtVspkRemoveLoopback(PortNo))
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Removes all virtual serial ports.
		/// </summary>
		[System.ComponentModel.Description("Removes all virtual serial ports.")]
		public void RemoveAll()
		{
			if (!FtVspkRemoveAll())
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Enables/disables the program.
		/// When enabled, program creates virtual serial ports.
		/// When disabled, program removes virtual serial ports.
		/// </summary>
		[System.ComponentModel.Description("Enables/disables the program. When enabled, program creates virtual serial ports. When disabled, program removes virtual serial ports.")]
		public void Enable(bool Enable)
		{
			if (!FtVspkEnable(Enable))
				CreateExceptionAndError(FtVspkGetLastError());
		}


		/// <summary>
		/// Retrieves current state of the program (whether program enabled or disabled).
		/// </summary>
		[System.ComponentModel.Description("Retrieves current state of the program (whether program enabled or disabled).")]
		public bool IsEnabled()
		{
			bool retbool = false;

			if (!FtVspkIsEnabled(ref retbool))
				CreateExceptionAndError(FtVspkGetLastError());

			return retbool;
		}


		/// <summary>
		/// Applies a text license key and returns its status.
		/// </summary>
		[System.ComponentModel.Description("Applies a text license key and returns its status.")]
		public FTVSPKLicenseKeyStatus ApplyTextKey(string Key)
		{
			FTVSPKLicenseKeyStatus KeyStatus = FTVSPKLicenseKeyStatus.ftvspkLicenseKeyInvalid;

			if (!FtVspkApplyTextKey(Key, ref KeyStatus))
				CreateExceptionAndError(FtVspkGetLastError());

			return KeyStatus;
		}


		/// <summary>
		/// String containing program version number.
		/// </summary>
		[System.ComponentModel.Description("String containing program version number.")]
		public string Version
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return "";
				}

				string retStr = "";

				// Every non-zero character is kept and the scan covers the whole 32-character
				// array, so text after an embedded zero is appended as well. Each property read
				// makes its own FtVspkGetInfo call.
				for (int i = 0; i < Info.cVersion.Length; i++)
				{

					if (Info.cVersion[i] != 0)
						retStr += Info.cVersion[i].ToString();
				}
				return retStr;
			}
		}


		/// <summary>
		/// License type. Refer to FTVSPKLicenseType.
		/// </summary>
		[System.ComponentModel.Description("License type. Refer to FTVSPKLicenseType.")]
		public FTVSPKLicenseType LicenseType
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					// Reached only when the call failed while the last error reads Ok; Demo is
					// then the fallback.
					return FTVSPKLicenseType.ftvspkLicenseDemo;
				}

				return Info.LicenseType;
			}
		}


		/// <summary>
		/// Number of computers that are allowed to install VSPK to according to the license.
		/// If set to zero, the number of computers is unlimited.
		/// </summary>
		[System.ComponentModel.Description("Number of computers that are allowed to install VSPK to according to the license. If set to zero, the number of computers is unlimited.")]
		public uint NumberOfLicenses
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return 0;
				}

				return Info.unNumberOfLicenses;
			}
		}


		/// <summary>
		/// Number of ports that are allowed to be created according to the license.
		/// If set to zero, the number of ports is unlimited.
		/// </summary>
		[System.ComponentModel.Description("Number of ports that are allowed to be created according to the license. If set to zero, the number of ports is unlimited.")]
		public uint NumberOfPorts
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return 0;
				}

				return Info.unNumberOfPorts;
			}
		}

		/// <summary>
		/// Name of the person that is the owner of license.
		/// This string can be empty.
		/// </summary>
		[System.ComponentModel.Description("Name of the person that is the owner of license. This string can be empty.")]
		public string LicensedUser
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return "";
				}

				string retStr = "";

				for (int i = 0; i < Info.cLicensedUser.Length; i++)
				{

					if (Info.cLicensedUser[i] != 0)
						retStr += Info.cLicensedUser[i].ToString();
				}
				return retStr;
			}
		}

		/// <summary>
		/// Name of the company that is the owner of license.
		/// This string can be empty.
		/// </summary>
		[System.ComponentModel.Description("Name of the company that is the owner of license. This string can be empty.")]
		public string LicensedCompany
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return "";
				}

				string retStr = "";

				for (int i = 0; i < Info.cLicensedCompany.Length; i++)
				{

					if (Info.cLicensedCompany[i] != 0)
						retStr += Info.cLicensedCompany[i].ToString();
				}
				return retStr;
			}
		}


		/// <summary>
		/// String that contains date of trial expiration.
		/// Format of the date depends on system locale.
		/// If the string is emtpy, trial period is unlimited.
		/// </summary>
		[System.ComponentModel.Description("String that contains date of trial expiration. Format of the date depends on system locale. If the string is emtpy, trial period is unlimited.")]
		public string ExpirationDate
		{
			get
			{
				FTVSPKInfo Info = new FTVSPKInfo();

				if (!FtVspkGetInfo(ref Info))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return "";
				}

				string retStr = "";

				for (int i = 0; i < Info.cExpirationDate.Length; i++)
				{

					if (Info.cExpirationDate[i] != 0)
						retStr += Info.cExpirationDate[i].ToString();
				}
				return retStr;
			}
		}

		[System.ComponentModel.Description("String containing API version number.")]		
		public string ApiVersion
		{
			get 
			{ 
				FTVSPKApiVersion ver = new FTVSPKApiVersion();

				if (!FtVspkGetApiVersion(ref ver)) 
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return "";
				}

				string retStr = "";
				for (int i = 0; i < ver.cApiVersion.Length; i++)
				{

					// Unlike the FTVSPKInfo strings, this stops at the first zero character.
					if (ver.cApiVersion[i] != 0)
						retStr += ver.cApiVersion[i].ToString();
					else
						break;
				}

				return retStr;
			}
		}

		[System.ComponentModel.Description("String containing API version number, which is required service.")]		
		public string RequiredApiVersion
		{
			get 
			{ 
				FTVSPKApiVersion ver = new FTVSPKApiVersion();

				if (!FtVspkGetRequiredApiVersion(ref ver))
				{
					CreateExceptionAndError(FtVspkGetLastError());
					return "";
				}

				string retStr = "";
				for (int i = 0; i < ver.cApiVersion.Length; i++)
				{

					if (ver.cApiVersion[i] != 0)
						retStr += ver.cApiVersion[i].ToString();
					else
						break;
				}

				return retStr;
			}
		}
		#endregion

		/// <summary>
		/// Returns normally only for ftvspkErrorOk; every other code ends in an FTVSPKException. So
		/// the "return false", "return 0" and "return \"\"" lines that follow a call to it run only
		/// when a native call failed but FtVspkGetLastError still reads Ok. The buffer is freed on
		/// both branches before the throw.
		/// </summary>
		private void CreateExceptionAndError(FTVSPKErrorCode EC)
		{
			if (EC == FTVSPKErrorCode.ftvspkErrorOk)
				return;

			int size = 250;
			IntPtr ptrGlobal;
			string strError = null;

			ptrGlobal = Marshal.AllocHGlobal(size * sizeof(char));


			uint retVal = FtVspkGetErrorMessageW(EC, ptrGlobal, (uint)size);
			if (retVal > 0)
			{
				// PtrToStringAuto reads UTF-16 on Windows NT-family systems, matching the W
				// export. retVal caps the length, so no terminator is needed.
				strError = Marshal.PtrToStringAuto(ptrGlobal, (int)retVal);
				Marshal.FreeHGlobal(ptrGlobal);
				throw new FTVSPKException(EC, strError);
			}
			else
			{
				Marshal.FreeHGlobal(ptrGlobal);
				throw new FTVSPKException(EC, "!!!Error calling FtVspkGetErrorMessage API function!!!");
			}
		}

	}


	/// <summary>
	/// FTVSPKPair class.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKPair class")]
	public class FTVSPKPair
	{
		private uint FPortNo1;
		private uint FPortNo2;
		private bool FBitrateEmulation;
		private FTVSPKSerialPinout FPinout;
		private bool FDtrToDcd;
		private bool FDtrToRi;
		/// <summary>
		/// Constructor.
		/// </summary>
		public FTVSPKPair()
		{
			FPortNo1 = 0;
			FPortNo2 = 0;
			FBitrateEmulation = false;
			// Defaults: both port numbers 0, full pinout, bitrate emulation off and both DTR
			// copies off.
			FPinout = FTVSPKSerialPinout.ftvspkPinoutFull;
			FDtrToDcd = false;
			FDtrToRi = false;
		}

		/// <summary>
		/// Number of the first virtual port.
		/// </summary>
		public uint PortNo1
		{
			get { return (FPortNo1); }
			set { FPortNo1 = value; }
		}

		/// <summary>
		/// Number of the second virtual port.
		/// </summary>
		public uint PortNo2
		{
			get { return (FPortNo2); }
			set { FPortNo2 = value; }
		}

		/// <summary>
		/// Mode of bitrate emulation.
		/// True - enabled, False - disabled.
		/// </summary>
		public bool BitrateEmulation
		{
			get { return (FBitrateEmulation); }
			set { FBitrateEmulation = value; }
		}

		/// <summary>
		/// Sets pinout mode.
		/// </summary>
		public FTVSPKSerialPinout Pinout
		{
			get { return (FPinout); }
			set { FPinout = value; }
		}

		/// <summary>
		/// Copy DTR transmission to DCD line.
		/// </summary>
		public bool DtrToDcd
		{
			get { return (FDtrToDcd); }
			set { FDtrToDcd = value; }
		}

		/// <summary>
		/// Copy DTR transmission to RING signal.
		/// </summary>
		public bool DtrToRi
		{
			get { return (FDtrToRi); }
			set { FDtrToRi = value; }
		}
	}

	/// <summary>
	/// FTVSPKPairInfo class.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKPairInfo class")]
	public class FTVSPKPairInfo
	{
		internal FTVSPKPair FPair;
		internal bool FEnabled;
		internal bool FOpened1;
		internal bool FOpened2;
		internal uint FPid1;
		internal uint FPid2;
		internal bool FOverlapped1;
		internal bool FOverlapped2;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FTVSPKPairInfo()
		{
			// Created up front so GetPairInfo can write the pair fields without a null check.
			FPair = new FTVSPKPair();
		}

		/// <summary>
		/// FTVSPKPair with information about virtual port.
		/// </summary>
		public FTVSPKPair Pair
		{
			get { return (FPair); }
		}

		/// <summary>
		/// Virtual port is enabled.
		/// </summary>
		public bool Enabled
		{
			get { return (FEnabled); }
		}

		/// <summary>
		/// Virtual port is opened.
		/// </summary>
		public bool Opened1
		{
			get { return (FOpened1); }
		}

		/// <summary>
		/// Second virtual port is opened.
		/// </summary>
		public bool Opened2
		{
			get { return (FOpened2); }
		}

		/// <summary>
		/// First virtual port process ID.
		/// </summary>
		public uint Pid1
		{
			get { return (FPid1); }
		}

		/// <summary>
		/// Second virtual port process ID.
		/// </summary>
		public uint Pid2
		{
			get { return (FPid2); }
		}

		/// <summary>
		/// First virtual port is opened in overlapped mode.
		/// </summary>
		public bool Overlapped1
		{
			get { return (FOverlapped1); }
		}

		/// <summary>
		/// Second virtual port is opened in overlapped mode.
		/// </summary>
		public bool Overlapped2
		{
			get { return (FOverlapped2); }
		}

	}

	/// <summary>
	/// FTVSPKProgramState class.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKProgramState class")]
	public class FTVSPKProgramState
	{
		private bool FEnabled;
		private bool FLicenseExceeding;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exclude/>
		internal FTVSPKProgramState(ref FTVSPK_PROGRAMSTATE _struct)
		{
			FEnabled = _struct.bEnabled;
			FLicenseExceeding = _struct.bLicenseExceeding;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FTVSPKProgramState()
		{
			FEnabled = false;
			FLicenseExceeding = false;
		}

		/// <summary>
		/// Program is enabled.
		/// </summary>
		public bool Enabled
		{
			get { return (FEnabled); }
			internal set { FEnabled = value; }
		}

		/// <summary>
		/// Program has detected excess of allowed number of licenses in the network.
		 /// </summary>
		public bool LicenseExceeding
		{
			get { return (FLicenseExceeding); }
			internal set { FLicenseExceeding = value; }
		}
	}

	/// <summary>
	/// FTVSPKPortInfo class.
	/// </summary>
	[System.ComponentModel.Description("FTVSPKPortInfo class")]
	public class FTVSPKPortInfo
	{
		private uint FPortNo1;
		private uint FPortNo2;
		private FTVSPKPortType FPortType;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exclude/>
		internal FTVSPKPortInfo(ref FTVSPK_PORTSETTINGS _struct)
		{
			FPortNo1 = _struct.unPortNo1;
			FPortNo2 = _struct.unPortNo2;
			FPortType = _struct.PortType;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FTVSPKPortInfo()
		{
			FPortNo1 = 0;
			FPortNo2 = 0;
			FPortType = FTVSPKPortType.ftvspkPortTypePhysical;
		}

		/// <summary>
		/// Number of the first port.
		/// </summary>
		public uint PortNo1
		{
			get { return (FPortNo1); }
			internal set { FPortNo1 = value; }
		}

		/// <summary>
		/// Number of the second port.
		/// </summary>
		public uint PortNo2
		{
			get { return (FPortNo2); }
			internal set { FPortNo2 = value; }
		}

		/// <summary>
		/// Type of the serial port.
		/// </summary>
		public FTVSPKPortType PortType
		{
			get { return (FPortType); }
			internal set { FPortType = value; }
		}
	}
}
