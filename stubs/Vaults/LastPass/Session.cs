// Stands in for the LastPass client library's Session: a signed-in session that opens the vault again without the
// second factor, until it is logged out.
namespace LastPassManagement
{
    public class Session
    {
        internal Session(string id, string userName)
        {
            Id = id;
            UserName = userName;
        }

        public string Id { get; }

        internal string UserName { get; }
    }
}
