/*
 * Names the three action labels used by the policy status grid, as string constants.
 */
using System.Collections.Generic;

namespace SolsaTec.Client.Pages.Reports;

public class PolicyStatusGridActions
{
    public const string ViewDocuments = "View Documents";
    public const string AttachDocument = "Attach Document";
    public const string AddNote = "Add a Note";

    /// <summary>
    /// Lists the constants above in declaration order, so a label's text is changed in one place
    /// only.
    /// </summary>
    public static readonly List<string> All = new() {
        ViewDocuments,
        AttachDocument,
        AddNote
    };
}
