using System;

namespace CYMERIX.TopoMap.Core.Context
{
    /// <summary>Error de lectura de datos OSM.</summary>
    public sealed class OsmException : Exception
    {
        /// <summary>
        /// The inner exception is optional and defaults to null.
        /// </summary>
        public OsmException(string message, Exception inner = null) : base(message, inner) { }
    }
}
