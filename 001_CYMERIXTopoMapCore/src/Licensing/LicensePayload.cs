/*
 * Maps the license fields to the lowercase serialized names given in each DataMember attribute, so
 * a DataContract serializer reads and writes them under those names.
 */
using System.Runtime.Serialization;

namespace CYMERIX.TopoMap.Core.Licensing
{
    /// <summary>
    /// Contenido de la licencia.
    /// </summary>
    [DataContract]
    public sealed class LicensePayload
    {
        [DataMember(Name = "product")] public string Product { get; set; } = fh.gu.a();
        [DataMember(Name = "plan")] public string Plan { get; set; } = fh.gu.aN();
        [DataMember(Name = "email")] public string Email { get; set; }

        /// <summary>
        /// Expires, ExpiresAt, Term and Machines have EmitDefaultValue false, so they are left out
        /// of the output when null. Plan, Email and Issued keep the default and are written even
        /// when null.
        /// </summary>
        [DataMember(Name = "expires", EmitDefaultValue = false)] public string Expires { get; set; }

        /// <summary>Vigencia completa con fecha y hora.</summary>
        [DataMember(Name = "expiresAt", EmitDefaultValue = false)] public string ExpiresAt { get; set; }

        /// <summary>Plazo comprado.</summary>
        [DataMember(Name = "term", EmitDefaultValue = false)] public string Term { get; set; }

        [DataMember(Name = "issued")] public string Issued { get; set; }

        /// <summary>Códigos de máquina autorizados.</summary>
        [DataMember(Name = "machines", EmitDefaultValue = false)] public string[] Machines { get; set; }
    }
}
