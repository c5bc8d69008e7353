// Stands in for the Android host's Android.OS.FileObserverEvents: the kinds of file events a FileObserver reports.
namespace Android.OS
{
    [System.Flags]
    public enum FileObserverEvents
    {
        Access = 0x1,
        Modify = 0x2,
        Attrib = 0x4,
        CloseWrite = 0x8,
        CloseNowrite = 0x10,
        Open = 0x20,
        MovedFrom = 0x40,
        MovedTo = 0x80,
        Create = 0x100,
        Delete = 0x200,
        DeleteSelf = 0x400,
        MoveSelf = 0x800,
        AllEvents = 0xfff,
    }
}
