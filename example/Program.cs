/*
 * Drives one FTVSPKControl from start to end and prints what it reports. Handlers for the four
 * events are attached first, and then the code reads the kit's information, lists the physical
 * ports, creates, reads back and removes two pairs and a loopback, and toggles the enabled state.
 * Any events raised by those later calls are printed along with the normal output.
 */
using System;

namespace SelroLix.VSPK.Example
{
	/// <summary>
	/// Does a caller's part with one FTVSPKControl: reads the kit's information, lists the
	/// physical ports, creates, lists and removes pairs and a loopback, and prints the events.
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			// Disposed, not left to the finalizer: Mono 6.8 aborts when ~FTVSPKControl runs.
			using (FTVSPKControl Control = new FTVSPKControl())
			{
				Control.OnGeneral += () => Console.WriteLine("Event: general change of the ports");
				Control.OnPortSettings += PortInfo => Console.WriteLine("Event: port settings {0}-{1}, {2}",
					PortInfo.PortNo1, PortInfo.PortNo2, PortInfo.PortType);
				Control.OnAppState += AppState => Console.WriteLine("Event: enabled {0}, licence exceeding {1}",
					AppState.Enabled, AppState.LicenseExceeding);
				Control.OnLicense += () => Console.WriteLine("Event: licence changed");

				Console.WriteLine("Version: {0}", Control.Version);
				Console.WriteLine("API version: {0}, required: {1}", Control.ApiVersion, Control.RequiredApiVersion);
				Console.WriteLine("Licence: {0}, licences {1}, ports {2}", Control.LicenseType,
					Control.NumberOfLicenses, Control.NumberOfPorts);
				Console.WriteLine("Licensed to: '{0}', '{1}', expires '{2}'", Control.LicensedUser,
					Control.LicensedCompany, Control.ExpirationDate);

				// EnumPhysical gives the count, and GetPhysical then reads each index from 0 to
				// count-1; an index at or past the count throws.
				uint PhysicalCount = Control.EnumPhysical();
				Console.WriteLine("Physical ports: {0}", PhysicalCount);
				for (uint i = 0; i < PhysicalCount; i++)
					Console.WriteLine("  COM{0}", Control.GetPhysical(i));

				// SetPair creates 101-102 with default settings, while SetPairEx takes its
				// settings from an FTVSPKPair, here pinout, bitrate emulation and DTR-to-DCD for
				// 103-104.
				Control.SetPair(101, 102);
				FTVSPKPair Pair = new FTVSPKPair();
				Pair.PortNo1 = 103;
				Pair.PortNo2 = 104;
				Pair.BitrateEmulation = true;
				Pair.Pinout = FTVSPKSerialPinout.ftvspkPinoutPartialRts;
				Pair.DtrToDcd = true;
				Control.SetPairEx(ref Pair);
				// A loopback occupies one port, and GetPair reports it with 0 as its second
				// number.
				Control.SetLoopback(105);

				uint PairCount = Control.EnumPairs();
				Console.WriteLine("Pairs and loopbacks: {0}", PairCount);
				for (uint i = 0; i < PairCount; i++)
				{
					uint PortNo1 = 0, PortNo2 = 0;
					Control.GetPair(i, ref PortNo1, ref PortNo2);
					FTVSPKPairInfo Info = new FTVSPKPairInfo();
					// GetPairInfo looks a pair up by its two numbers, so each entry read by index
					// is passed back as 101-102, 103-104 or 105-0.
					Control.GetPairInfo(PortNo1, PortNo2, ref Info);
					Console.WriteLine("  {0}-{1}: pinout {2}, bitrate emulation {3}, DTR to DCD {4}, DTR to RI {5}, enabled {6}, opened {7}/{8}",
						PortNo1, PortNo2, Info.Pair.Pinout, Info.Pair.BitrateEmulation, Info.Pair.DtrToDcd,
						Info.Pair.DtrToRi, Info.Enabled, Info.Opened1, Info.Opened2);
				}

				Control.Enable(false);
				Console.WriteLine("Enabled: {0}", Control.IsEnabled());
				Control.Enable(true);
				Console.WriteLine("Enabled: {0}", Control.IsEnabled());

				Control.RemovePair(101, 102);
				Control.RemoveLoopback(105);
				Console.WriteLine("Left after removing: {0}", Control.EnumPairs());
				// 101-102 is already gone, so this second removal throws, and its code and message
				// are printed instead of ending the program.
				try
				{
					Control.RemovePair(101, 102);
				}
				catch (FTVSPKException Error)
				{
					Console.WriteLine("Removing 101-102 again: {0}, {1}", Error.ErrorCode, Error.Message);
				}

				// A key that is refused comes back as a status, not an exception.
				Console.WriteLine("Made-up key: {0}", Control.ApplyTextKey("MADE-UP-KEY"));

				Control.RemoveAll();
				Console.WriteLine("Left after RemoveAll: {0}", Control.EnumPairs());
			}
		}
	}
}
