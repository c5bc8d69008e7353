namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether the user may save (add, edit or delete) entries in a place: Allowed or Denied, its Result true when allowed.
    /// </summary>
    public sealed class CanSaveResult
    {
        public static readonly CanSaveResult Allowed = new CanSaveResult(true);

        public static readonly CanSaveResult Denied = new CanSaveResult(false);

        private CanSaveResult(bool result)
        {
            Result = result;
        }

        public bool Result { get; private set; }

        public override string ToString()
        {
            return Result ? nameof(Allowed) : nameof(Denied);
        }
    }
}
