namespace SelroLix.VSPK
{
    using System.ComponentModel;

    /// <summary>
    /// FTVSPKPortType
    /// </summary>
    [Description("FTNSPKPortType")]
    public enum FTVSPKPortType : uint
    {
	    /// <summary>
	    /// The explicit values and the uint base type must stay as they are, because
	    /// FTVSPK_PORTSETTINGS stores this enum and the structure is shared with the native driver
	    /// toolkit. Renumbering, reordering or changing the base type would make the two sides read
	    /// the same field differently. A value of 0 marks a physical port, and only unPortNo1
	    /// describes it. Because 0 is also the default of a new or zeroed FTVSPK_PORTSETTINGS, a
	    /// structure whose PortType is never set reads as physical.
	    /// </summary>
	    ftvspkPortTypePhysical = 0, 
	    /// <summary>
	    /// A value of 1 marks a pair, and only this kind uses unPortNo2 as the second port number.
	    /// Any new kind must take a fresh number without moving 0 or 1, and it is only meaningful
	    /// if the native side also knows that number.
	    /// </summary>
	    ftvspkPortTypePair = 1,
	}

    /// <summary>
    /// Contains the port settings.
    /// </summary>
    [Description("Contains the port settings.")]
    internal struct FTVSPK_PORTSETTINGS
    {
        /// <summary>
		/// Port number.
		/// </summary>
		public uint unPortNo1;
		/// <summary>
		/// Second port number (for pair only).
		/// </summary>
		public uint unPortNo2;
		/// <summary>
		/// Port type (pair or physical).
		/// </summary>
		public FTVSPKPortType PortType;
	};
	
    /// <summary>
    /// Describes settings of virtual pair and loopback plug. 
    /// </summary>
    [Description("Describes settings of virtual pair and loopback plug.")]
    internal struct FTVSPKPairStruct
    {
        /// <summary>
        /// First port Number.
        /// </summary>
        public uint unPortNo1;

        /// <summary>
        /// Second port Number (zero for loopback plug).
        /// </summary>
        public uint unPortNo2;

        /// <summary>
        /// Set to true for virtual serial port pair to emulate bit rate.
        /// </summary>
        public bool bBitrateEmulation;

        /// <summary>
        /// The pinout used for pair of virtual serial ports.
        /// </summary>
        public FTVSPKSerialPinout Pinout;

        /// <summary>
        /// Set DCD signal of port 1 to DTR signal of port 2.
        /// </summary>
        public bool bDtrToDcd;

        /// <summary>
        /// Set RI  signal of port 1 to DTR signal of port 2.
        /// </summary>
        public bool bDtrToRi;
	};

    /// <summary>
    /// FTVSPKSerialPinout
    /// </summary>
    [Description("FTVSPKSerialPinout")]
    public enum FTVSPKSerialPinout : uint
    {
		/// <summary>
		/// Full handshake. It's default value for virtual pair.
		/// </summary>
        [Description("Full handshake. It's default value for virtual pair.")]
		ftvspkPinoutFull = 0,
		/// <summary>
		/// Partial handshake. RTS is connected to DCD of another port.
		/// </summary>
        [Description("Partial handshake. RTS is connected to DCD of another port.")]
		ftvspkPinoutPartialRts = 1,
		/// <summary>
		/// Partial handshake. DTR is connected to DSR of another port.
		/// </summary>
        [Description("Partial handshake. DTR is connected to DSR of another port.")]
		ftvspkPinoutPartialDtr = 2,
		/// <summary>
		/// Loopback handshake. Output signals are connected to the input signals 
		/// on the same port.
		/// </summary>
        [Description("Loopback handshake. Output signals are connected to the input signals on the same port.")]
		ftvspkPinoutLoopback = 3,
	};

    /// <summary>
    /// Describes current state of virtual pair or loopback plug.
    /// </summary>
    [Description("Describes current state of virtual pair or loopback plug.")]
    internal struct FTVSPKPairInfoStruct
    {
        /// <summary>
        /// Pair settings.
        /// </summary>
        public FTVSPKPairStruct Pair;

        /// <summary>
        /// Set to true if the pair is enabled.
        /// </summary>
        public bool bEnabled;

        /// <summary>
        /// Set to true if port 1 is opened by an application.
        /// </summary>
        public bool bOpened1;

        /// <summary>
        /// Set to true if port 2 is opened by an application.
        /// </summary>
        public bool bOpened2;

        /// <summary>
        /// Process identifier for port 1.
        /// </summary>
        public uint dwPid1;

        /// <summary>
        /// Process identifier for port 2.
        /// </summary>
        public uint dwPid2;

        /// <summary>
        /// Set to true if port 1 has been opened in asynchronous mode.
        /// </summary>
        public bool bOverlapped1;

        /// <summary>
        /// Set to true if port 2 has been opened in asynchronous mode.
        /// </summary>
        public bool bOverlapped2;
	};

    /// <summary>
    /// FTVSPKLicenseType
    /// </summary>
    [Description("FTVSPKLicenseType")]
    public enum FTVSPKLicenseType : int
    {
		/// <summary>
		/// Demo license.
		/// </summary>
        [Description("Demo license.")]
		ftvspkLicenseDemo, 
		/// <summary> 
		/// Full license.
		/// </summary>
        [Description("Full license.")]
		ftvspkLicenseFull,
		/// <summary> 
		/// OEM license.
		/// </summary>
        [Description("OEM license.")]
		ftvspkLicenseOem,
		/// <summary> 
		/// Site license.
		/// </summary>
        [Description("Site license.")]
		ftvspkLicenseSite,
        /// <summary>
        /// Monthly license.
        /// </summary>
        [Description("Monthly license.")]
        ftvspkLicenseMonthly
	};

    /// <summary>
    /// FTVSPKLicenseKeyStatus
    /// </summary>
    [Description("FTVSPKLicenseKeyStatus")]
    public enum FTVSPKLicenseKeyStatus : uint
    {
		/// <summary> 
		/// License Key is OK.
		/// </summary>
		ftvspkLicenseKeyOk = 0,
		/// <summary> 
		/// License Key is blocked.
		/// </summary>
		ftvspkLicenseKeyBlocked,
		/// <summary> 
		/// License Key  is expired.
		/// </summary>
		ftvspkLicenseKeyExpired,
		/// <summary> 
		/// License Key is upgrade period expired.
		/// It means, that uses of current version are incorrect. Use more early version.
		/// </summary>
		ftvspkLicenseKeyUpgradePeriodExpired,
		/// <summary> 
		/// License Key is invalid.
		/// </summary>
		ftvspkLicenseKeyInvalid,
		/// <summary> 
		/// License Key is invalid version.
		/// </summary>
		ftvspkLicenseKeyInvalidVersion
	};

    /// <summary>
    /// Contains the program state.
    /// </summary>
    [Description("Contains the program state.")]
    internal struct FTVSPK_PROGRAMSTATE
    {
		/// <summary>
		/// Enabled or not, in case of false kernel-mode module is not working.
		/// </summary>
		public bool bEnabled;
		/// <summary>
		/// Set to FALSE if license limits is not exceeded, or to TRUE otherwise.
		/// </summary>
        public bool bLicenseExceeding;
	};
}
