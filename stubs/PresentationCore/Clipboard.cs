// Stand-in for WPF's Clipboard (PresentationCore) under Mono: text is held in this process only.
namespace System.Windows
{
    public static class Clipboard
    {
        private static string text;

        public static void SetText(string text) => Clipboard.text = text ?? throw new ArgumentNullException(nameof(text));

        public static bool ContainsText() => !string.IsNullOrEmpty(text);

        /// <summary>As WPF: the held text, or an empty string when there is none.</summary>
        public static string GetText() => text ?? string.Empty;

        /// <summary>Only text is held: there is never an image.</summary>
        public static bool ContainsImage() => false;

        public static void Clear() => text = null;
    }
}
