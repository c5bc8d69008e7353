namespace Services.Android
{
    /// <summary>
    /// The ids of the application's Android resources (res/values/arrays.xml).
    /// </summary>
    public partial class Resource
    {
        public partial class Array
        {
            public const int SampleImages = 0x7f030000;
        }
    }
}
