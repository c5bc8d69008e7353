// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System.Text;

namespace Android.Views
{
    public class KeyCharacterMap : Java.Lang.Object
    {
        /// <summary>The char a dead accent (a combining char) makes with the next char, or 0.</summary>
        public static int GetDeadChar(int accent, int c)
        {
            string composed = new string(new[] { (char)c, (char)accent }).Normalize(NormalizationForm.FormC);
            return composed.Length == 1 ? composed[0] : 0;
        }
    }
}
