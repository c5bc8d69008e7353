/*
 * Callback sink notified when the Alt or Control key is used.
 */
namespace IxdaZo
{
    public interface IVT100TerminalEventSink
    {
        void AltUsed();

        void ControlUsed();
    }
}
