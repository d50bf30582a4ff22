// Stand-in for the device's native rating dialog: records each request (title and message) and
// answers with the choice a run sets in Answer, the name of a rating answer (RATED, REMIND,
// DECLINED, CLOSED). By default the user chooses "later" (REMIND).
using System;
using System.Collections.Generic;

public static class RatingDialog
{
    /// <summary>
    /// The choice the user makes in the next dialogs (stand-in setting).
    /// </summary>
    public static string Answer = "REMIND";

    /// <summary>
    /// Every dialog asked for, in order (stand-in record).
    /// </summary>
    public static List<(string title, string message)> Requests = new List<(string title, string message)>();

    /// <summary>
    /// Shows the dialog and calls back with the user's choice.
    /// </summary>
    public static void Show(string title, string message, Action<string> onAnswer)
    {
        Requests.Add((title, message));
        UnityEngine.Debug.Log("[RatingDialog] \"" + title + "\" / \"" + message + "\" -> " + Answer);
        onAnswer(Answer);
    }
}
