// Stands in for the Android host's Android.App.Application: the one application object, reached through the static
// Context.
namespace Android.App
{
    public class Application : Android.Content.Context
    {
        private static readonly Application application = new Application();

        public static Android.Content.Context Context => application;

        public override Android.Content.Context ApplicationContext => application;
    }
}
