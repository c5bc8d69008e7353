// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.OS;
using Android.Runtime;
using Android.Text;
using Java.Lang;

namespace Android.Views.InputMethods
{
    public interface IInputConnection : IJavaObject
    {
        Handler Handler { get; }

        bool BeginBatchEdit();

        bool ClearMetaKeyStates(MetaKeyStates states);

        void CloseConnection();

        bool CommitCompletion(CompletionInfo text);

        bool CommitContent(InputContentInfo inputContentInfo, InputContentFlags flags, Bundle opts);

        bool CommitCorrection(CorrectionInfo correctionInfo);

        bool CommitText(ICharSequence text, int newCursorPosition);

        bool DeleteSurroundingText(int beforeLength, int afterLength);

        bool DeleteSurroundingTextInCodePoints(int beforeLength, int afterLength);

        bool EndBatchEdit();

        bool FinishComposingText();

        CapitalizationMode GetCursorCapsMode(CapitalizationMode reqModes);

        ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags);

        ICharSequence GetSelectedTextFormatted(GetTextFlags flags);

        ICharSequence GetTextAfterCursorFormatted(int n, GetTextFlags flags);

        ICharSequence GetTextBeforeCursorFormatted(int n, GetTextFlags flags);

        bool PerformContextMenuAction(int id);

        bool PerformEditorAction(ImeAction editorAction);

        bool PerformPrivateCommand(string action, Bundle data);

        bool ReportFullscreenMode(bool enabled);

        bool RequestCursorUpdates(int cursorUpdateMode);

        bool SendKeyEvent(KeyEvent e);

        bool SetComposingRegion(int start, int end);

        bool SetComposingText(ICharSequence text, int newCursorPosition);

        bool SetSelection(int start, int end);
    }
}
