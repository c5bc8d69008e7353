namespace Core
{
    /// <summary>
    /// A window that shows the profiler's timings while the application runs.
    /// </summary>
    public interface IProfilingViewer
    {
    }
}
