namespace WaykView
{
    public class Result
    {
        public static readonly Result Success = new Result(true);
        public static readonly Result Failure = new Result(new Error(1, EncodedStrings.Get(74)));

        public Result(bool succeeded, Error error)
        {
            Succeeded = succeeded;
            Error = error;
        }

        public Result(bool succeeded) : this(succeeded, null)
        {
        }

        public Result(Error error) : this(error == null, error)
        {
        }

        public bool Succeeded { get; set; }

        public Error Error { get; set; }
    }
}
