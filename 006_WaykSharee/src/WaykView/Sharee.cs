namespace WaykView
{
    public abstract class Sharee
    {
        protected virtual Result Initialize()
        {
            return Result.Success;
        }

        protected virtual Result Connect()
        {
            return Result.Success;
        }

        protected virtual Result Start()
        {
            return Result.Success;
        }

        protected virtual Result Stop()
        {
            return Result.Success;
        }

        protected virtual Result Disconnect()
        {
            return Result.Success;
        }

        protected virtual Result Uninitialize()
        {
            return Result.Success;
        }
    }
}
