using System.Net.Http;
using CYMERIX.TopoMap.Core.Diagnostics;

namespace CYMERIX.TopoMap.Core.Updates
{
    /// <summary>Writes a reply that did not succeed to the log.</summary>
    internal static class HttpDiagnostics
    {
        public static void Inspect(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                Log.Info("HTTP " + (int)response.StatusCode + " " + response.RequestMessage?.RequestUri);
        }
    }
}
