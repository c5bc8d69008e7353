namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The AWS Console entry type.
    /// </summary>
    public class AwsConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.AWS;

        public override string Name => "AWS Console";

        public override bool HostIsUrl => true;
    }
}
