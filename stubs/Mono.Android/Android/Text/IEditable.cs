// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Java.Lang;

namespace Android.Text
{
    public interface IEditable : ICharSequence
    {
        IEditable Append(ICharSequence text);

        IEditable Delete(int st, int en);

        IEditable Insert(int where, ICharSequence text);

        void RemoveSpan(Java.Lang.Object what);

        IEditable Replace(int st, int en, ICharSequence text);

        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }
}
