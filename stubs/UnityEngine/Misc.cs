// Stand-in for small UnityEngine pieces the scripts name: the field and component attributes, Handheld,
// and the immediate-mode GUI bits (no pointer, nothing is pressed; no clipboard text to paste).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // AddComponent adds the named component first when the object lacks it.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static void Vibrate() { }
        // There is no screen to show a movie on: nothing plays.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => false;
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }

    public class GUIContent
    {
        public string text = "";
    }

    public class TextEditor
    {
        public GUIContent content = new GUIContent();
        public bool CanPaste() => false;
        public bool Paste() => false;
    }
}
