// Stand-in for the native utilities plugin: the phone's alert and review dialogs. An open dialog is
// what the host's `show` prints and `dialog ok|cancel` answers.
using System;
using UnityEngine;

public static class NativeUtilsPlugin
{
    public class Dialog
    {
        internal Action<bool> callback;

        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string OkButton { get; internal set; }
        public string CancelButton { get; internal set; }
    }

    /// <summary>
    /// The dialog on screen, or null.
    /// </summary>
    public static Dialog OpenDialog { get; private set; }

    public static void Alert(string title, string message)
    {
        OpenDialog = new Dialog { Title = title, Text = message, OkButton = "OK" };
    }

    public static void OpenReviewDialog(string appId, string title, string text, string okButtonText, string cancelButtonText, Action<bool> callback)
    {
        OpenDialog = new Dialog { Title = title, Text = text, OkButton = okButtonText, CancelButton = cancelButtonText, callback = callback };
    }

    /// <summary>
    /// The player's answer: true for the OK button.
    /// </summary>
    public static void Answer(bool ok)
    {
        Dialog dialog = OpenDialog;
        OpenDialog = null;
        if (dialog != null && dialog.callback != null)
        {
            dialog.callback(ok);
        }
    }

    public static int GetWidth()
    {
        return Screen.width;
    }
}
