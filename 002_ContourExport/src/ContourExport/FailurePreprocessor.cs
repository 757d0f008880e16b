using System.Collections.Generic;
using Autodesk.Revit.DB;
using Localization;

namespace ContourExport;

/// <summary>
/// Failure handler for the write transaction. Warnings (<see cref="FailureSeverity.Warning"/>)
/// are deleted and recorded in <see cref="Warnings"/>. For other failures, if
/// <see cref="DeleteFailing"/> is set, it tries to delete the elements involved and
/// continue; otherwise it asks the transaction to roll back and records the message in
/// <see cref="Errors"/>.
/// </summary>
internal sealed class FailurePreprocessor : IFailuresPreprocessor
{
    public List<string> Warnings { get; } = [];
    public List<string> Errors { get; } = [];

    /// <summary>Prefix added to each message.</summary>
    public string? Label { get; set; }

    /// <summary>If <c>true</c>, failing elements are deleted when possible and the transaction continues.</summary>
    public bool DeleteFailing { get; set; }

    /// <summary>
    /// Optional filter: when defined, only the elements that pass this predicate are deleted;
    /// the others are kept.
    /// </summary>
    public System.Func<ElementId, bool>? ElementFilter { get; set; }

    /// <summary>Number of elements deleted to resolve failures.</summary>
    public int DeletedCount { get; private set; }

    /// <summary>Associates the handler with the transaction so the failures pass through it.</summary>
    public void ConfigureTransaction(Transaction transaction)
    {
        FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
        options.SetFailuresPreprocessor(this);
        // Clears the recorded failures after a rollback so they are not reported again on a later
        // transaction.
        options.SetClearAfterRollback(true);
        transaction.SetFailureHandlingOptions(options);
    }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        bool hasIssues = false;
        bool changed = false;

        // Each message is handled once per call; lists are deduplicated, so repeated calls add no
        // duplicate text.
        foreach (FailureMessageAccessor message in failuresAccessor.GetFailureMessages())
        {
            var elements = message.GetFailingElementIds();
            string text = message.GetDescriptionText();
            if (!string.IsNullOrEmpty(Label))
            {
                text = StringTable.GetString11() + Label + StringTable.GetString12() + text;
            }

            if (message.GetSeverity() == FailureSeverity.Warning)
            {
                // Warnings are always deleted, so they never block the commit; the count is
                // appended only when several elements fail.
                AddUnique(Warnings, elements.Count > 1 ? text + StringTable.GetString13() + elements.Count + StringTable.GetString14() : text);
                failuresAccessor.DeleteWarning(message);
                continue;
            }

            var toRemove = new List<ElementId>(elements);
            if (ElementFilter != null)
            {
                // Elements the filter rejects are kept, so a failure whose elements are all kept
                // falls through to the error branch.
                toRemove.RemoveAll(ShouldKeep);
            }

            if (DeleteFailing && toRemove.Count > 0)
            {
                // Deleting elements changes the document, which requires a commit result so Revit
                // reprocesses the failures.
                failuresAccessor.DeleteElements(toRemove);
                DeletedCount += toRemove.Count;
                AddUnique(Warnings, text + StringTable.GetString15());
                changed = true;
            }
            else
            {
                AddUnique(Errors, elements.Count > 1 ? text + StringTable.GetString13() + elements.Count + StringTable.GetString14() : text);
                hasIssues = true;
            }
        }

        // Any unresolved error rolls back the whole transaction, even if other failures were
        // resolved by deletion.
        if (hasIssues)
        {
            return FailureProcessingResult.ProceedWithRollBack;
        }
        // Continue is returned when nothing was changed, letting Revit finish normally.
        return changed ? FailureProcessingResult.ProceedWithCommit : FailureProcessingResult.Continue;
    }

    private static void AddUnique(List<string> target, string message)
    {
        if (!string.IsNullOrWhiteSpace(message) && !target.Contains(message))
        {
            target.Add(message);
        }
    }

    private bool ShouldKeep(ElementId id)
    {
        return !ElementFilter!(id);
    }
}
