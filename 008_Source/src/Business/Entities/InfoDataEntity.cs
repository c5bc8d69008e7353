namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A server answer carrying one value.
    /// </summary>
    public class InfoDataEntity<T> : BaseResultEntity
    {
        public T Data { get; set; }

        public InfoDataEntity()
        {
        }

        public InfoDataEntity(T data)
        {
            Data = data;
        }

        public InfoDataEntity(SaveResult result)
        {
            Result = result;
        }

        public InfoDataEntity(BaseResultEntity result)
        {
            Result = result.Result;
            ErrorMessage = result.ErrorMessage;
            DetailedErrorID = result.DetailedErrorID;
            DetailedErrorMessage = result.DetailedErrorMessage;
        }

        public InfoDataEntity(T data, BaseResultEntity result)
            : this(result)
        {
            Data = data;
        }

        public static implicit operator T(InfoDataEntity<T> entity)
        {
            return entity == null ? default(T) : entity.Data;
        }
    }
}
