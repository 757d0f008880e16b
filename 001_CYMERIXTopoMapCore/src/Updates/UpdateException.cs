using System;

namespace CYMERIX.TopoMap.Core.Updates
{
    /// <summary>Fallo al publicar o verificar una actualización. Siempre aborta: nunca se instala nada no verificado.</summary>
    public sealed class UpdateException : Exception
    {
        /// <summary>
        /// The inner exception keeps the serializer or decoding error that triggered the rejection.
        /// </summary>
        public UpdateException(string message, Exception inner = null) : base(message, inner) { }
    }
}
