using System;

namespace Common.DependencyServices
{
    /// <summary>
    /// One button of a native alert: its text, its look and what it does when pressed.
    /// </summary>
    public class AlertButton
    {
        public enum Type
        {
            Default,
            OK,
            Cancel,
            Neutral,
            Positive,
            Preferred,
            Recommended,
            Reject,
            Delete,
            Destroy,
            Destructive,
            Dangerous
        }

        public string Text { get; set; }
        public Type ButtonType { get; set; }
        public Action Action { get; set; }

        public AlertButton(string text, Type type, Action action = null)
        {
            Text = text;
            ButtonType = type;
            Action = action;
        }

        public AlertButton(string text, Action action = null) : this(text, Type.Default, action)
        {
        }

        /// <summary>
        /// True for the buttons that dismiss the alert without doing anything.
        /// </summary>
        public bool IsCancel => ButtonType == Type.Cancel;

        /// <summary>
        /// True for the buttons that remove or discard something.
        /// </summary>
        public bool IsDestructive => ButtonType == Type.Delete || ButtonType == Type.Destroy || ButtonType == Type.Destructive || ButtonType == Type.Dangerous || ButtonType == Type.Reject;
    }
}
