namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The outcome of a test connection to a database server, with the server's error message when it failed.
    /// </summary>
    public class TestDatabaseConnectionResult
    {
        public TestDatabaseConnectionResult(TestDatabaseConnectionCode code, string message = null)
        {
            Code = code;
            Message = message;
        }

        public TestDatabaseConnectionCode Code { get; }

        public bool IsOk
        {
            get { return Code == TestDatabaseConnectionCode.Matched; }
        }

        public string Message { get; }
    }
}
