namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Jitbit Macro Recorder tool entry type.
    /// </summary>
    public class JitbitMarcoRecorderSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.JitbitMarcoRecorder;

        public override string Name => "Jitbit Macro Recorder";
    }
}
