/*
 * Stand-in for ftvspkapi.dll, the client API of the virtual serial port driver and its
 * service, which no machine here has. It is not the driver: it creates no device. It keeps
 * the pairs and loopbacks in a table of this process, reads the physical ports from a folder
 * of serial devices (/dev, or the folder that FTVSPK_DEV_DIR names), answers as an unpaid
 * demo licence that refuses every key, and raises the events on the calling thread.
 * Built into libftvspkapi.so, which Mono loads for DllImport("ftvspkapi.dll").
 */
#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;

enum {
	ErrorOk = 0, ErrorInvalidParameter = 4, ErrorAlreadyInitialized = 5,
	ErrorLicenseQuotaExceeded = 0x65, ErrorNoMoreItems = 0xc8,
	ErrorPortAlreadyExists = 0xc9, ErrorNoSuchPort = 0xca
};
enum { EventGeneral, EventPortSettings, EventAppState, EventLicense };
enum { PinoutFull = 0, PinoutLoopback = 3 };
enum { PortTypePair = 1, LicenseKeyInvalid = 4 };

#define API_VERSION 0x00010000u
#define API_VERSION_TEXT "1.0"
#define DEMO_PORTS 8
#define MAX_ENTRIES 64
#define MAX_PHYSICAL 256

typedef void (*EVENTFN)(uint32_t Event, void *Value, void *Context);

typedef struct {
	uint32_t unPortNo1, unPortNo2;
	BOOL bBitrateEmulation;
	uint32_t Pinout;
	BOOL bDtrToDcd, bDtrToRi;
} PAIR;

typedef struct {
	PAIR Pair;
	BOOL bEnabled, bOpened1, bOpened2;
	uint32_t dwPid1, dwPid2;
	BOOL bOverlapped1, bOverlapped2;
} PAIRINFO;

typedef struct {
	char cVersion[32];
	int LicenseType;
	uint32_t unNumberOfLicenses, unNumberOfPorts;
	char cLicensedUser[255], cLicensedCompany[255], cExpirationDate[64];
} INFO;

typedef struct { uint32_t lApiVersion; char cApiVersion[32]; } APIVERSION;
typedef struct { uint32_t unPortNo1, unPortNo2, PortType; } PORTSETTINGS;
typedef struct { BOOL bEnabled, bLicenseExceeding; } PROGRAMSTATE;

static EVENTFN OnEvent;
static void *EventContext;
static uint32_t LastError;
static BOOL Enabled = 1;
static PAIR Entries[MAX_ENTRIES];
static unsigned EntryCount;
static uint32_t Physical[MAX_PHYSICAL];
static unsigned PhysicalCount;

static BOOL Fail(uint32_t Code)
{
	LastError = Code;
	return 0;
}

static void Raise(uint32_t Event, void *Value)
{
	if (OnEvent)
		OnEvent(Event, Value, EventContext);
}

static int ComparePorts(const void *a, const void *b)
{
	uint32_t x = *(const uint32_t *)a, y = *(const uint32_t *)b;
	return x < y ? -1 : x > y;
}

/* Reads the folder anew into Physical: an entry named ttyS<n> is physical port n+1. */
static void ScanPhysical(void)
{
	const char *Folder = getenv("FTVSPK_DEV_DIR");
	DIR *Dir = opendir(Folder && *Folder ? Folder : "/dev");
	struct dirent *Entry;

	PhysicalCount = 0;
	if (!Dir)
		return;
	while ((Entry = readdir(Dir)) && PhysicalCount < MAX_PHYSICAL) {
		const char *Digits = Entry->d_name + 4;
		if (strncmp(Entry->d_name, "ttyS", 4) || !*Digits || Digits[strspn(Digits, "0123456789")])
			continue;
		Physical[PhysicalCount++] = (uint32_t)strtoul(Digits, NULL, 10) + 1;
	}
	closedir(Dir);
	qsort(Physical, PhysicalCount, sizeof Physical[0], ComparePorts);
}

static int Find(uint32_t PortNo1, uint32_t PortNo2)
{
	for (unsigned i = 0; i < EntryCount; i++)
		if (Entries[i].unPortNo1 == PortNo1 && Entries[i].unPortNo2 == PortNo2)
			return (int)i;
	return -1;
}

/* Reads the last scan of the physical ports. */
static BOOL InUse(uint32_t PortNo)
{
	for (unsigned i = 0; i < PhysicalCount; i++)
		if (Physical[i] == PortNo)
			return 1;
	for (unsigned i = 0; i < EntryCount; i++)
		if (Entries[i].unPortNo1 == PortNo || Entries[i].unPortNo2 == PortNo)
			return 1;
	return 0;
}

static unsigned PortsUsed(void)
{
	unsigned Ports = 0;

	for (unsigned i = 0; i < EntryCount; i++)
		Ports += Entries[i].unPortNo2 ? 2 : 1;
	return Ports;
}

/* Adds the entry, or resets the one with the same port numbers, then raises the events. */
static BOOL Store(const PAIR *Pair)
{
	int Index = Find(Pair->unPortNo1, Pair->unPortNo2);
	PORTSETTINGS Settings = { Pair->unPortNo1, Pair->unPortNo2, PortTypePair };

	if (Index < 0) {
		ScanPhysical();
		if (InUse(Pair->unPortNo1) || (Pair->unPortNo2 && InUse(Pair->unPortNo2)))
			return Fail(ErrorPortAlreadyExists);
		if (PortsUsed() + (Pair->unPortNo2 ? 2 : 1) > DEMO_PORTS || EntryCount == MAX_ENTRIES)
			return Fail(ErrorLicenseQuotaExceeded);
		Index = (int)EntryCount++;
	}
	Entries[Index] = *Pair;
	Raise(EventGeneral, NULL);
	Raise(EventPortSettings, &Settings);
	return 1;
}

static BOOL Remove(uint32_t PortNo1, uint32_t PortNo2)
{
	int Index = Find(PortNo1, PortNo2);

	if (Index < 0)
		return Fail(ErrorNoSuchPort);
	memmove(&Entries[Index], &Entries[Index + 1], (EntryCount - Index - 1) * sizeof(PAIR));
	EntryCount--;
	Raise(EventGeneral, NULL);
	return 1;
}

uint32_t FtVspkApiInit(EVENTFN lpfnOnEvent, void *Context)
{
	uint32_t Result = OnEvent ? ErrorAlreadyInitialized : ErrorOk;

	OnEvent = lpfnOnEvent;
	EventContext = Context;
	return Result;
}

BOOL FtVspkApiUninit(void *Context)
{
	if (Context == EventContext) {
		OnEvent = NULL;
		EventContext = NULL;
	}
	return 1;
}

uint32_t FtVspkGetLastError(void)
{
	return LastError;
}

uint32_t FtVspkGetErrorMessageW(uint32_t ErrorCode, char *ErrorMessage, uint32_t MessageLength)
{
	const char *Text;
	size_t Length;

	switch (ErrorCode) {
	case ErrorOk: Text = "No error."; break;
	case ErrorInvalidParameter: Text = "A parameter is not valid."; break;
	case ErrorAlreadyInitialized: Text = "The API was initialized before."; break;
	case ErrorLicenseQuotaExceeded: Text = "The demo licence allows no more virtual ports."; break;
	case ErrorNoMoreItems: Text = "The index is past the last item."; break;
	case ErrorPortAlreadyExists: Text = "The port is already in use."; break;
	case ErrorNoSuchPort: Text = "There is no such pair or loopback."; break;
	default: return 0;
	}
	Length = strlen(Text);
	if (Length > MessageLength)
		Length = MessageLength;
	memcpy(ErrorMessage, Text, Length);
	return (uint32_t)Length;
}

BOOL FtVspkGetInfo(INFO *lpInfo)
{
	if (!lpInfo)
		return Fail(ErrorInvalidParameter);
	memset(lpInfo, 0, sizeof *lpInfo);
	strcpy(lpInfo->cVersion, "1.0 stand-in");
	lpInfo->LicenseType = 0;
	lpInfo->unNumberOfLicenses = 1;
	lpInfo->unNumberOfPorts = DEMO_PORTS;
	return 1;
}

BOOL FtVspkApplyTextKey(const uint16_t *Key, uint32_t *KeyStatus)
{
	if (!Key || !*Key || !KeyStatus)
		return Fail(ErrorInvalidParameter);
	*KeyStatus = LicenseKeyInvalid;
	Raise(EventLicense, NULL);
	return 1;
}

static BOOL GetVersion(APIVERSION *Version)
{
	if (!Version)
		return Fail(ErrorInvalidParameter);
	memset(Version, 0, sizeof *Version);
	Version->lApiVersion = API_VERSION;
	strcpy(Version->cApiVersion, API_VERSION_TEXT);
	return 1;
}

BOOL FtVspkGetApiVersion(APIVERSION *Version) { return GetVersion(Version); }
BOOL FtVspkGetRequiredApiVersion(APIVERSION *Version) { return GetVersion(Version); }

BOOL FtVspkEnumPhysical(uint32_t *lpunPortsCount)
{
	if (!lpunPortsCount)
		return Fail(ErrorInvalidParameter);
	ScanPhysical();
	*lpunPortsCount = PhysicalCount;
	return 1;
}

BOOL FtVspkGetPhysical(uint32_t unIndex, uint32_t *lpunPortNo)
{
	if (!lpunPortNo)
		return Fail(ErrorInvalidParameter);
	if (unIndex >= PhysicalCount)
		return Fail(ErrorNoMoreItems);
	*lpunPortNo = Physical[unIndex];
	return 1;
}

BOOL FtVspkEnumPairs(uint32_t *lpunPairsCount)
{
	if (!lpunPairsCount)
		return Fail(ErrorInvalidParameter);
	*lpunPairsCount = EntryCount;
	return 1;
}

BOOL FtVspkGetPair(uint32_t unIndex, uint32_t *lpunPortNo1, uint32_t *lpunPortNo2)
{
	if (!lpunPortNo1 || !lpunPortNo2)
		return Fail(ErrorInvalidParameter);
	if (unIndex >= EntryCount)
		return Fail(ErrorNoMoreItems);
	*lpunPortNo1 = Entries[unIndex].unPortNo1;
	*lpunPortNo2 = Entries[unIndex].unPortNo2;
	return 1;
}

BOOL FtVspkGetPairInfo(uint32_t unPortNo1, uint32_t unPortNo2, PAIRINFO *lpPairInfo)
{
	int Index;

	if (!unPortNo1 || !lpPairInfo)
		return Fail(ErrorInvalidParameter);
	if ((Index = Find(unPortNo1, unPortNo2)) < 0)
		return Fail(ErrorNoSuchPort);
	memset(lpPairInfo, 0, sizeof *lpPairInfo);
	lpPairInfo->Pair = Entries[Index];
	lpPairInfo->bEnabled = Enabled;
	return 1;
}

BOOL FtVspkSetPairEx(const PAIR *lpPair)
{
	if (!lpPair || !lpPair->unPortNo1 || !lpPair->unPortNo2 || lpPair->unPortNo1 == lpPair->unPortNo2)
		return Fail(ErrorInvalidParameter);
	return Store(lpPair);
}

BOOL FtVspkSetPair(uint32_t unPortNo1, uint32_t unPortNo2)
{
	PAIR Pair = { unPortNo1, unPortNo2, 0, PinoutFull, 0, 0 };

	return FtVspkSetPairEx(&Pair);
}

BOOL FtVspkSetLoopback(uint32_t unPortNo)
{
	PAIR Loopback = { unPortNo, 0, 0, PinoutLoopback, 0, 0 };

	if (!unPortNo)
		return Fail(ErrorInvalidParameter);
	return Store(&Loopback);
}

BOOL FtVspkRemovePair(uint32_t unPortNo1, uint32_t unPortNo2)
{
	if (!unPortNo1 || !unPortNo2)
		return Fail(ErrorInvalidParameter);
	return Remove(unPortNo1, unPortNo2);
}

BOOL FtVspkRemoveLoopback(uint32_t unPortNo)
{
	if (!unPortNo)
		return Fail(ErrorInvalidParameter);
	return Remove(unPortNo, 0);
}

BOOL FtVspkRemoveAll(void)
{
	if (EntryCount) {
		EntryCount = 0;
		Raise(EventGeneral, NULL);
	}
	return 1;
}

BOOL FtVspkEnable(BOOL bEnable)
{
	PROGRAMSTATE State;

	Enabled = bEnable != 0;
	State.bEnabled = Enabled;
	State.bLicenseExceeding = 0;
	Raise(EventAppState, &State);
	return 1;
}

BOOL FtVspkIsEnabled(BOOL *lpbEnabled)
{
	if (!lpbEnabled)
		return Fail(ErrorInvalidParameter);
	*lpbEnabled = Enabled;
	return 1;
}
