// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Runtime): the command attribute and the plug-in entry
// interface that the host stand-in (stubs/ZaldeLixHost) looks for.
using System;

namespace EvnoTec.ZaldeLix.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        NoPerspective = 8,
        NoMultiple = 16,
        NoTileMode = 32,
        NoPaperSpace = 64,
        NoOem = 256,
        Undefined = 512,
        InProgress = 1024,
        Defun = 2048,
        NoNewStack = 65536,
        NoInternalLock = 131072,
        DocReadLock = 524288,
        DocExclusiveLock = 1048576,
        Session = 2097152,
        Interruptible = 4194304,
        NoHistory = 8388608,
        NoUndoMarker = 16777216,
        NoBlockEditor = 33554432,
        NoActionRecording = 67108864,
        ActionMacro = 134217728,
        NoInferConstraint = 1073741824,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(null, globalName, null, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, null, flags) { }

        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(groupName, globalName, null, flags) { }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = groupName;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
            Flags = flags;
        }

        public string GroupName { get; }

        public string GlobalName { get; }

        public string LocalizedNameId { get; }

        public CommandFlags Flags { get; }
    }

    public partial interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }
}
