using System.Runtime.Serialization;

namespace CYMERIX.TopoMap.Core.Updates
{
    /// <summary>
    /// Datos de una versión publicada, tal y como van en update.json.
    /// Lleva el SHA-256 del ZIP para comprobar que la descarga no se ha corrompido.
    /// </summary>
    [DataContract]
    public sealed class UpdateManifest
    {
        /// <summary>
        /// Read rejects any manifest whose product is not exactly this value, so it must match the
        /// check in UpdateFeed.Read.
        /// </summary>
        [DataMember(Name = "product")] public string Product { get; set; } = "TopoMap";
        /// <summary>
        /// Must parse as System.Version; both Sign and Read refuse the manifest otherwise.
        /// </summary>
        [DataMember(Name = "version")] public string Version { get; set; }
        [DataMember(Name = "date")] public string Date { get; set; }
        [DataMember(Name = "critical")] public bool Critical { get; set; }
        [DataMember(Name = "notes")] public string[] Notes { get; set; }
        [DataMember(Name = "url")] public string Url { get; set; }

        /// <summary>Página de la web que enseña esta actualización.</summary>
        [DataMember(Name = "page", EmitDefaultValue = false)] public string Page { get; set; }
        /// <summary>
        /// Hex SHA-256 of the ZIP, in the same form Sha256Of produces: lowercase, no separators.
        /// </summary>
        [DataMember(Name = "sha256")] public string Sha256 { get; set; }
        [DataMember(Name = "size")] public long Size { get; set; }
    }
}
