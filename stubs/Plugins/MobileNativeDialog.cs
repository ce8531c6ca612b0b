// Stand-in for the device's native yes/no dialog plugin. The dialog is printed to the log and
// stays pending until the start program answers it through Answer.
using UnityEngine;

public enum MNDialogResult
{
    YES,
    NO
}

public class MobileNativeDialog
{
    private static MobileNativeDialog current;

    public event System.Action<MNDialogResult> OnComplete;

    public static bool pending => current != null;

    public MobileNativeDialog(string title, string message, string yes, string no)
    {
        current = this;
        Debug.Log("[dialog] " + title + ": " + message + " [" + yes + "] / [" + no + "] (answer yes|no)");
    }

    public static bool Answer(bool yes)
    {
        MobileNativeDialog dialog = current;
        if (dialog == null)
        {
            return false;
        }
        current = null;
        if (dialog.OnComplete != null)
        {
            dialog.OnComplete(yes ? MNDialogResult.YES : MNDialogResult.NO);
        }
        return true;
    }
}
