namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A server answer carrying a list.
    /// </summary>
    public class InfoMultipleDataEntity<T> : BaseResultEntity
    {
        public T[] Data { get; set; }
    }
}
