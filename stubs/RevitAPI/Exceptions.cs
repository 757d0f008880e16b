// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
namespace Autodesk.Revit.Exceptions;

// Own hierarchy: System.ArgumentException handlers in the add-in do not catch these.
public class ArgumentException(string message) : Exception(message);

public class InvalidOperationException(string message) : Exception(message);

internal static class Throw
{
    internal static ArgumentException Arg(string message) => new(message);
    internal static InvalidOperationException Op(string message) => new(message);
}
