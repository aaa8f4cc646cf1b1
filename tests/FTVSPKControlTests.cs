/*
 * Checks FTVSPKControl as a caller sees it. Each test gets a fresh temporary device directory
 * holding ttyS0 and ttyS3, named in FTVSPK_DEV_DIR, and a control whose pair table has been
 * emptied. The tests cover the information properties, physical ports, creating, reading and
 * removing pairs and loopbacks, the four events and how they are delivered, and the code and
 * message of the failures tested. AssertError compares both parts of an exception, and PairInfo
 * wraps GetPairInfo.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using Xunit;

// The stand-in's table and event callback belong to the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelroLix.VSPK.Tests
{
	/// <summary>
	/// Goes through FTVSPKControl as a caller does, against the stand-in of ftvspkapi.dll, with
	/// physical ports ttyS0 and ttyS3 (COM1 and COM4) and an empty pair table at each start.
	/// </summary>
	public class FTVSPKControlTests : IDisposable
	{
		/// <summary>
		/// Named from a new GUID, so separate test instances do not share a device directory.
		/// </summary>
		private readonly string FDevDir;
		private readonly FTVSPKControl FControl;

		public FTVSPKControlTests()
		{
			FDevDir = Path.Combine(Path.GetTempPath(), "ftvspk-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(FDevDir);
			File.WriteAllText(Path.Combine(FDevDir, "ttyS0"), "");
			File.WriteAllText(Path.Combine(FDevDir, "ttyS3"), "");
			// The variable is set before the control is created and is cleared again in Dispose.
			Environment.SetEnvironmentVariable("FTVSPK_DEV_DIR", FDevDir);
			FControl = new FTVSPKControl();
			// Pairs left by earlier tests are removed, so each test starts with EnumPairs at 0.
			FControl.RemoveAll();
		}

		// Every control is disposed: Mono 6.8 aborts when ~FTVSPKControl runs.
		public void Dispose()
		{
			FControl.Dispose();
			Environment.SetEnvironmentVariable("FTVSPK_DEV_DIR", null);
			Directory.Delete(FDevDir, true);
		}

		/// <summary>
		/// Both the code and the exact message text must match, and a call that returns normally
		/// fails the test.
		/// </summary>
		private static void AssertError(FTVSPKErrorCode Code, string Message, Action Call)
		{
			FTVSPKException Error = Assert.Throws<FTVSPKException>(Call);
			Assert.Equal(Code, Error.ErrorCode);
			Assert.Equal(Message, Error.Message);
		}

		private FTVSPKPairInfo PairInfo(uint PortNo1, uint PortNo2)
		{
			FTVSPKPairInfo Info = new FTVSPKPairInfo();
			FControl.GetPairInfo(PortNo1, PortNo2, ref Info);
			return Info;
		}

		/// <summary>
		/// A target that reports another thread and counts the handlers handed to it.
		/// </summary>
		private sealed class OtherThread : ISynchronizeInvoke
		{
			public int Invoked;
			/// <summary>
			/// This is always true, so a handler whose target is this object has to go through
			/// Invoke, which counts the call and runs it at once on the calling thread.
			/// </summary>
			public bool InvokeRequired { get { return true; } }
			public object Invoke(Delegate Method, object[] Args) { Invoked++; return Method.DynamicInvoke(Args); }
			public IAsyncResult BeginInvoke(Delegate Method, object[] Args) { throw new NotSupportedException(); }
			public object EndInvoke(IAsyncResult Result) { throw new NotSupportedException(); }
			/// <summary>
			/// This is an empty instance method, so a delegate to it has this object as its Target.
			/// </summary>
			public void OnGeneral() { }
		}

		[Fact]
		public void NewControlReceivesEventsButNotOneMadeAtDesignTime()
		{
			int Received = 0, ReceivedAtDesignTime = 0;
			FControl.OnGeneral += () => Received++;
			// LicenseManager.CurrentContext is process-wide, so it is saved and restored in
			// finally. Under a DesigntimeLicenseContext, the control built here is expected to get
			// no events.
			LicenseContext Saved = LicenseManager.CurrentContext;
			LicenseManager.CurrentContext = new DesigntimeLicenseContext();
			try
			{
				using (FTVSPKControl Designed = new FTVSPKControl())
				{
					Designed.OnGeneral += () => ReceivedAtDesignTime++;
					// The pair is made through FControl while the design-time control is still
					// alive, so only the run-time handler counts the one OnGeneral event.
					FControl.SetPair(11, 12);
				}
			}
			finally
			{
				LicenseManager.CurrentContext = Saved;
			}
			Assert.Equal(1, Received);
			Assert.Equal(0, ReceivedAtDesignTime);
		}

		[Fact]
		public void ReportsProgramAndLicenceInformation()
		{
			Assert.Equal("1.0 stand-in", FControl.Version);
			Assert.Equal(FTVSPKLicenseType.ftvspkLicenseDemo, FControl.LicenseType);
			Assert.Equal(1u, FControl.NumberOfLicenses);
			Assert.Equal(8u, FControl.NumberOfPorts);
			Assert.Equal("", FControl.LicensedUser);
			Assert.Equal("", FControl.LicensedCompany);
			Assert.Equal("", FControl.ExpirationDate);
		}

		[Fact]
		public void ReportsApiVersions()
		{
			Assert.Equal("1.0", FControl.ApiVersion);
			Assert.Equal("1.0", FControl.RequiredApiVersion);
		}

		[Fact]
		public void ListsPhysicalPorts()
		{
			Assert.Equal(2u, FControl.EnumPhysical());
			Assert.Equal(1u, FControl.GetPhysical(0));
			Assert.Equal(4u, FControl.GetPhysical(1));
		}

		[Fact]
		public void SetPairCreatesPairWithDefaultSettings()
		{
			FControl.SetPair(11, 12);
			uint PortNo1 = 0, PortNo2 = 0;
			Assert.Equal(1u, FControl.EnumPairs());
			FControl.GetPair(0, ref PortNo1, ref PortNo2);
			Assert.Equal(11u, PortNo1);
			Assert.Equal(12u, PortNo2);
			FTVSPKPairInfo Info = PairInfo(11, 12);
			Assert.Equal(11u, Info.Pair.PortNo1);
			Assert.Equal(12u, Info.Pair.PortNo2);
			Assert.Equal(FTVSPKSerialPinout.ftvspkPinoutFull, Info.Pair.Pinout);
			Assert.False(Info.Pair.BitrateEmulation);
			Assert.True(Info.Enabled);
			Assert.False(Info.Opened1);
		}

		[Fact]
		public void SetPairExKeepsGivenSettings()
		{
			FTVSPKPair Pair = new FTVSPKPair();
			Pair.PortNo1 = 11;
			Pair.PortNo2 = 12;
			Pair.BitrateEmulation = true;
			Pair.Pinout = FTVSPKSerialPinout.ftvspkPinoutPartialDtr;
			Pair.DtrToDcd = true;
			Pair.DtrToRi = true;
			FControl.SetPairEx(ref Pair);
			FTVSPKPairInfo Info = PairInfo(11, 12);
			Assert.True(Info.Pair.BitrateEmulation);
			Assert.Equal(FTVSPKSerialPinout.ftvspkPinoutPartialDtr, Info.Pair.Pinout);
			Assert.True(Info.Pair.DtrToDcd);
			Assert.True(Info.Pair.DtrToRi);
		}

		[Fact]
		public void SetLoopbackCreatesLoopbackPlug()
		{
			FControl.SetLoopback(15);
			// PortNo2 starts at 99, so the assertion of 0 shows that GetPair wrote it.
			uint PortNo1 = 0, PortNo2 = 99;
			FControl.GetPair(0, ref PortNo1, ref PortNo2);
			Assert.Equal(15u, PortNo1);
			Assert.Equal(0u, PortNo2);
			Assert.Equal(FTVSPKSerialPinout.ftvspkPinoutLoopback, PairInfo(15, 0).Pair.Pinout);
		}

		[Fact]
		public void RemovesPairsAndLoopbacks()
		{
			FControl.SetPair(11, 12);
			FControl.SetPair(13, 14);
			FControl.SetLoopback(15);
			FControl.RemovePair(11, 12);
			uint PortNo1 = 0, PortNo2 = 0;
			// After 11-12 is removed, the remaining entries shift down, so index 0 now holds
			// 13-14.
			FControl.GetPair(0, ref PortNo1, ref PortNo2);
			Assert.Equal(2u, FControl.EnumPairs());
			Assert.Equal(13u, PortNo1);
			FControl.RemoveLoopback(15);
			Assert.Equal(1u, FControl.EnumPairs());
			FControl.RemoveAll();
			Assert.Equal(0u, FControl.EnumPairs());
		}

		[Fact]
		public void EnableSwitchesTheKitAndRaisesAppState()
		{
			// State starts null, and the assertions right after each Enable require the event to
			// be raised before Enable returns.
			FTVSPKProgramState State = null;
			FControl.OnAppState += AppState => State = AppState;
			FControl.Enable(false);
			Assert.False(FControl.IsEnabled());
			Assert.False(State.Enabled);
			FControl.Enable(true);
			Assert.True(FControl.IsEnabled());
			Assert.True(State.Enabled);
			Assert.False(State.LicenseExceeding);
		}

		[Fact]
		public void ChangesOfPairsRaiseGeneralAndPortSettings()
		{
			int General = 0;
			FTVSPKPortInfo Port = null;
			FControl.OnGeneral += () => General++;
			FControl.OnPortSettings += PortInfo => Port = PortInfo;
			FControl.SetPair(11, 12);
			Assert.Equal(1, General);
			Assert.Equal(11u, Port.PortNo1);
			Assert.Equal(12u, Port.PortNo2);
			Assert.Equal(FTVSPKPortType.ftvspkPortTypePair, Port.PortType);
		}

		[Fact]
		public void EachHandlerRunsThroughItsOwnTarget()
		{
			int General = 0;
			OtherThread Target = new OtherThread();
			FControl.OnGeneral += Target.OnGeneral;
			FControl.OnGeneral += () => General++;
			// One SetPair raises OnGeneral once: the handler bound to Target goes through its
			// Invoke, the lambda runs directly, and each counts 1.
			FControl.SetPair(11, 12);
			Assert.Equal(1, Target.Invoked);
			Assert.Equal(1, General);
		}

		[Fact]
		public void DisposedControlGetsNoMoreEvents()
		{
			int General = 0;
			FControl.OnGeneral += () => General++;
			// After Dispose the control is expected to deliver nothing, although the handler is
			// still attached and SetPair still succeeds.
			FControl.Dispose();
			FControl.SetPair(11, 12);
			Assert.Equal(0, General);
		}

		[Fact]
		public void ApplyTextKeyRefusesMadeUpKey()
		{
			int License = 0;
			FControl.OnLicense += () => License++;
			// A refused key still raises OnLicense once.
			Assert.Equal(FTVSPKLicenseKeyStatus.ftvspkLicenseKeyInvalid, FControl.ApplyTextKey("MADE-UP-KEY"));
			Assert.Equal(1, License);
		}

		[Fact]
		public void MissingPairThrowsNoSuchPort()
		{
			const string Message = "There is no such pair or loopback.";
			AssertError(FTVSPKErrorCode.ftvspkErrorNoSuchPort, Message, () => FControl.RemovePair(11, 12));
			AssertError(FTVSPKErrorCode.ftvspkErrorNoSuchPort, Message, () => PairInfo(11, 12));
		}

		[Fact]
		public void PortInUseThrowsPortAlreadyExists()
		{
			const string Message = "The port is already in use.";
			FControl.SetPair(11, 12);
			AssertError(FTVSPKErrorCode.ftvspkErrorPortAlreadyExists, Message, () => FControl.SetLoopback(12));
			// Port 4 is COM4, from the ttyS3 file made in the constructor, so it counts as in use
			// although no pair holds it.
			AssertError(FTVSPKErrorCode.ftvspkErrorPortAlreadyExists, Message, () => FControl.SetPair(4, 20));
		}

		[Fact]
		public void BadParametersThrowInvalidParameter()
		{
			const string Message = "A parameter is not valid.";
			// 0 is not a valid port number, a pair needs two different ports, and an empty key
			// gives an error rather than a key status.
			AssertError(FTVSPKErrorCode.ftvspkErrorInvalidParameter, Message, () => FControl.SetPair(0, 12));
			AssertError(FTVSPKErrorCode.ftvspkErrorInvalidParameter, Message, () => FControl.SetPair(12, 12));
			AssertError(FTVSPKErrorCode.ftvspkErrorInvalidParameter, Message, () => FControl.ApplyTextKey(""));
		}

		[Fact]
		public void IndexPastTheEndThrowsNoMoreItems()
		{
			const string Message = "The index is past the last item.";
			uint PortNo1 = 0, PortNo2 = 0;
			AssertError(FTVSPKErrorCode.ftvspkErrorNoMoreItems, Message, () => FControl.GetPair(0, ref PortNo1, ref PortNo2));
			// EnumPhysical is called first, as in ListsPhysicalPorts, so index 2 is one past the
			// two ports it counted.
			FControl.EnumPhysical();
			AssertError(FTVSPKErrorCode.ftvspkErrorNoMoreItems, Message, () => FControl.GetPhysical(2));
		}

		[Fact]
		public void PortsPastTheLicenceThrowLicenseQuotaExceeded()
		{
			// PortNo takes 11, 13, 15 and 17, making four pairs and eight ports, which is the
			// NumberOfPorts of 8 reported for the demo licence, so a loopback at 19 would be the
			// ninth.
			for (uint PortNo = 11; PortNo < 19; PortNo += 2)
				FControl.SetPair(PortNo, PortNo + 1);
			AssertError(FTVSPKErrorCode.ftvspkErrorLicenseQuotaExceeded,
				"The demo licence allows no more virtual ports.", () => FControl.SetLoopback(19));
		}

		[Fact]
		public void NullArgumentsDoNothing()
		{
			FTVSPKPairInfo Info = null;
			FTVSPKPair Pair = null;
			// A null passed by ref is expected to stay null, create nothing and throw nothing.
			FControl.GetPairInfo(11, 12, ref Info);
			FControl.SetPairEx(ref Pair);
			Assert.Null(Info);
			Assert.Equal(0u, FControl.EnumPairs());
		}
	}
}
