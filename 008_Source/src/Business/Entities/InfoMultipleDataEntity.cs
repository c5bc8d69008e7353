namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A server answer carrying a list.
    /// </summary>
    public class InfoMultipleDataEntity<T> : BaseResultEntity
    {
        public T[] Data { get; set; }

        public static implicit operator T[](InfoMultipleDataEntity<T> entity)
        {
            return entity == null ? null : entity.Data;
        }
    }
}
