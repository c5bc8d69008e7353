namespace WaykView
{
    public class Error
    {
        public Error(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public Error(string message) : this(0, message)
        {
        }

        public Error(int code) : this(code, null)
        {
        }

        public int Code { get; set; }

        public string Message { get; set; }
    }
}
