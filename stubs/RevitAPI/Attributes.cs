// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
namespace Autodesk.Revit.Attributes;

public enum TransactionMode { Manual, ReadOnly }

[AttributeUsage(AttributeTargets.Class)]
public class TransactionAttribute(TransactionMode mode) : Attribute
{
    public TransactionMode Mode { get; } = mode;
}
