/*
 * Exception type for malformed DEM files, with constructors taking a message and, optionally, the
 * underlying cause.
 */
using System;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>Błąd formatu pliku DEM.</summary>
public sealed class DemFormatException : Exception
{
    public DemFormatException(string message) : base(message) { }

    public DemFormatException(string message, Exception inner) : base(message, inner) { }
}
