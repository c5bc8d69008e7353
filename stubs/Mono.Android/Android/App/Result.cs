// Stands in for the Android host's Android.App.Result: the result codes an activity or dialog gives back.
namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }
}
