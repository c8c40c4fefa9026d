// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.ErrorStatus, the status codes of native calls.
namespace EvnoTec.ZaldeLix.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 3,
        NotImplementedYet = 1,
        NotApplicable = 2,
        KeyNotFound = 5,
        DuplicateKey = 6,
        InvalidIndex = 7,
        NullObjectId = 9,
        NullObjectPointer = 10,
        NoDatabase = 11,
        WasErased = 12,
        NotOpenForWrite = 13,
        NameInvalid = 14,
        InvalidKey = 15,
        FileNotFound = 16,
        UserBreak = 20,
        FileAccessErr = 21,
        CorruptDxfFile = 30,
        MissingDxfSection = 31,
        FileSharingViolation = 40,
        FilePasswordProtected = 41,
        NotZwdwgFile = 42,
        InvalidDwgVersion = 43,
        WrongDatabase = 50,
        WrongObjectType = 51,
    }
}
