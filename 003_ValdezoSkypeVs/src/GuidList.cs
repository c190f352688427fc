/*
 * GUID constants kept both as strings, for attributes that need compile-time values, and as parsed
 * Guid objects; they identify the package, its menu command set and the tool window pane.
 */
using System;

namespace Valdezo.SkypeVs
{
    static class GuidList
    {
        public const string guidSample1PkgString = "F82214B2-427F-4D14-A29F-7D232F7B0FF1";
        public const string guidSample1CmdSetString = "85469688-d216-493e-9e73-673c99767602";
        public const string guidToolWindowPersistanceString = "f52cf3ff-7f80-4f24-be0f-78fc166156e4";

        public static readonly Guid guidSample1Pkg = new Guid(guidSample1PkgString);
        public static readonly Guid guidSample1CmdSet = new Guid(guidSample1CmdSetString);
        public static readonly Guid guidToolWindowPersistance = new Guid(guidToolWindowPersistanceString);
    }
}
