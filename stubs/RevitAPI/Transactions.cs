// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
// A transaction keeps undo actions and the failures posted while it is open; a committed
// transaction hands its undo actions to the open group, so the group can undo it later.
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.DB;

public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }
public enum FailureSeverity { Warning, Error }
public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack }

public interface IFailuresPreprocessor
{
    FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
}

public class FailureHandlingOptions
{
    internal IFailuresPreprocessor? Preprocessor;
    internal FailureHandlingOptions() { }

    public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }

    // Failures belong to one transaction here, so none are left over after a rollback anyway.
    public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;

    internal FailureHandlingOptions Copy() => (FailureHandlingOptions)MemberwiseClone();
}

public class FailureMessageAccessor(FailureSeverity severity, string text, ICollection<ElementId> ids)
{
    internal readonly ICollection<ElementId> Ids = ids.ToList();
    public FailureSeverity GetSeverity() => severity;
    public string GetDescriptionText() => text;
    public ICollection<ElementId> GetFailingElementIds() => Ids.ToList();
}

public class FailuresAccessor
{
    readonly Transaction t;
    internal FailuresAccessor(Transaction transaction) => t = transaction;

    public IList<FailureMessageAccessor> GetFailureMessages() => t.Fails.ToList();

    public void DeleteWarning(FailureMessageAccessor failure)
    {
        if (failure.GetSeverity() != FailureSeverity.Warning) throw Arg("Only a warning can be deleted.");
        t.Fails.Remove(failure);
    }

    public void DeleteElements(IList<ElementId> idsToDelete)
    {
        foreach (var id in idsToDelete) t.Doc.Delete(id);
    }
}

public class Transaction(Document document, string name) : IDisposable
{
    internal readonly Document Doc = document;
    internal readonly string Name = name;
    internal readonly List<Action> Log = new();
    internal readonly List<FailureMessageAccessor> Fails = new();
    FailureHandlingOptions options = new();
    TransactionStatus status;

    public TransactionStatus Start()
    {
        if (status != TransactionStatus.Uninitialized || Doc.Tx != null) throw Op("A transaction is already open.");
        Doc.Tx = this;
        return status = TransactionStatus.Started;
    }

    public FailureHandlingOptions GetFailureHandlingOptions() => options.Copy();
    public void SetFailureHandlingOptions(FailureHandlingOptions options) => this.options = options.Copy();

    // Failures go to the preprocessor; after ProceedWithCommit the ones left (errors whose
    // elements were not all deleted, warnings not deleted) go to it again, up to ten rounds.
    // An error still left then, or ProceedWithRollBack, rolls the transaction back.
    public TransactionStatus Commit()
    {
        Check();
        for (var round = 0; Unresolved() && round < 10; round++)
        {
            var result = options.Preprocessor?.PreprocessFailures(new FailuresAccessor(this)) ?? FailureProcessingResult.Continue;
            if (result == FailureProcessingResult.ProceedWithRollBack) return RollBack();
            if (result == FailureProcessingResult.Continue) break;
        }
        if (Unresolved() && Fails.Any(f => f.GetSeverity() == FailureSeverity.Error)) return RollBack();
        Doc.Tx = null;
        Doc.Group?.Log.AddRange(Log);
        Fails.Clear();
        return status = TransactionStatus.Committed;
    }

    public TransactionStatus RollBack()
    {
        Check();
        Undo(Log);
        Fails.Clear();
        Doc.Tx = null;
        return status = TransactionStatus.RolledBack;
    }

    public void Dispose()
    {
        if (status == TransactionStatus.Started) RollBack();
    }

    void Check()
    {
        if (status != TransactionStatus.Started) throw Op("The transaction is not open.");
    }

    // A failure whose elements are all gone is resolved.
    bool Unresolved()
    {
        Fails.RemoveAll(f => f.Ids.Count > 0 && f.Ids.All(id => Doc.GetElement(id) == null));
        return Fails.Count > 0;
    }

    internal static void Undo(List<Action> log)
    {
        for (var i = log.Count - 1; i >= 0; i--) log[i]();
        log.Clear();
    }
}

public class TransactionGroup(Document document, string name) : IDisposable
{
    internal readonly string Name = name;
    internal readonly List<Action> Log = new();
    TransactionGroup? parent;
    TransactionStatus status;

    public TransactionStatus Start()
    {
        if (status != TransactionStatus.Uninitialized || document.Tx != null) throw Op("The group cannot start here.");
        parent = document.Group;
        document.Group = this;
        return status = TransactionStatus.Started;
    }

    public TransactionStatus Assimilate()
    {
        Close();
        parent?.Log.AddRange(Log);
        return status = TransactionStatus.Committed;
    }

    // Undoes every transaction committed inside the group.
    public TransactionStatus RollBack()
    {
        Close();
        Transaction.Undo(Log);
        return status = TransactionStatus.RolledBack;
    }

    public void Dispose()
    {
        if (status == TransactionStatus.Started) RollBack();
    }

    void Close()
    {
        if (status != TransactionStatus.Started || document.Group != this || document.Tx != null)
            throw Op("The group is not open or a transaction inside it is still open.");
        document.Group = parent;
    }
}
