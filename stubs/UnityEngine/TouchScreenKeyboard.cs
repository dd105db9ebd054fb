// Stand-in for UnityEngine.TouchScreenKeyboard(+Type): the host types into the open keyboard.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard Current { get; internal set; }

        public string text { get; set; }

        public bool done { get; set; }

        private TouchScreenKeyboard(string text)
        {
            this.text = text ?? string.Empty;
        }

        /// <summary>
        /// Every argument but text is ignored in this stub, unlike Unity.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            Current = new TouchScreenKeyboard(text);
            return Current;
        }
    }
}
