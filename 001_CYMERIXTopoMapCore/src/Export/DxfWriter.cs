using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Export
{
    /// <summary>
    /// Writes contour lines as a minimal, hand-rolled DXF ASCII file: no dependencies.
    /// Master contours and minor contours go on their own layers, each with its own colour.
    /// </summary>
    public static class DxfWriter
    {
        public const string MasterLayer = "MAZ_CurvaNivel_Maestra";

        public const string MinorLayer = "MAZ_CurvaNivel_Secundaria";

        /// <summary>AutoCAD color index.</summary>
        private const int MasterColor = 7;

        /// <summary>AutoCAD color index.</summary>
        private const int MinorColor = 8;

        /// <summary>Polyline flag: a 3D polyline.</summary>
        private const int Polyline3DFlag = 8;

        /// <summary>Polyline flag: closed.</summary>
        private const int ClosedFlag = 1;

        /// <summary>
        /// Saves the contour lines — UTF-8 without BOM, with LF line endings.
        /// </summary>
        public static void Write(string path, IEnumerable<ContourLine> contours)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new System.ArgumentException("A destination path is required.", nameof(path));
            }

            using (var streamWriter = new StreamWriter(path, false, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false))
                                      {
                                          NewLine = "\n"
                                      })
            {
                Write(streamWriter, contours);
            }
        }

        /// <summary>
        /// Writes a minimal DXF: the header version, the line type and layer tables, and the
        /// contour lines as entities.
        /// </summary>
        public static void Write(TextWriter writer, IEnumerable<ContourLine> contours)
        {
            if (writer == null)
            {
                throw new System.ArgumentNullException(nameof(writer));
            }

            if (contours == null)
            {
                throw new System.ArgumentNullException(nameof(contours));
            }

            // HEADER: only the file version.
            WriteGroupCode(writer, 0, "SECTION");
            WriteGroupCode(writer, 2, "HEADER");
            WriteGroupCode(writer, 9, "$ACADVER");
            WriteGroupCode(writer, 1, "AC1015");
            WriteGroupCode(writer, 0, "ENDSEC");

            // TABLES: the CONTINUOUS line type and the two contour layers.
            WriteGroupCode(writer, 0, "SECTION");
            WriteGroupCode(writer, 2, "TABLES");

            WriteGroupCode(writer, 0, "TABLE");
            WriteGroupCode(writer, 2, "LTYPE");
            // Group 70 in a TABLE is the entry count; it must match the entries that follow (1
            // line type, 2 layers).
            WriteGroupCode(writer, 70, "1");
            WriteGroupCode(writer, 0, "LTYPE");
            WriteGroupCode(writer, 2, "CONTINUOUS");
            WriteGroupCode(writer, 70, "0");
            WriteGroupCode(writer, 3, "Solid line");
            WriteGroupCode(writer, 72, "65");
            WriteGroupCode(writer, 73, "0");
            WriteGroupCode(writer, 40, "0.0");
            WriteGroupCode(writer, 0, "ENDTAB");

            WriteGroupCode(writer, 0, "TABLE");
            WriteGroupCode(writer, 2, "LAYER");
            // This count must change if a layer is added or removed.
            WriteGroupCode(writer, 70, "2");
            WriteLayer(writer, MasterLayer, MasterColor);
            WriteLayer(writer, MinorLayer, MinorColor);
            WriteGroupCode(writer, 0, "ENDTAB");

            WriteGroupCode(writer, 0, "ENDSEC");

            // ENTITIES
            WriteGroupCode(writer, 0, "SECTION");
            WriteGroupCode(writer, 2, "ENTITIES");

            foreach (ContourLine contour in contours)
            {
                Write(writer, contour);
            }

            WriteGroupCode(writer, 0, "ENDSEC");
            WriteGroupCode(writer, 0, "EOF");
        }

        private static void WriteLayer(TextWriter writer, string name, int color)
        {
            WriteGroupCode(writer, 0, "LAYER");
            WriteGroupCode(writer, 2, name);
            WriteGroupCode(writer, 70, "0");
            WriteGroupCode(writer, 62, color.ToString(Invariant));
            WriteGroupCode(writer, 6, "CONTINUOUS");
        }

        /// <summary>
        /// One contour line as a 3D polyline — closed through its flag when the contour is
        /// closed — with every vertex at the contour's elevation. Master contours go on the
        /// master layer, the others on the minor layer. Lines with fewer than two points are skipped.
        /// </summary>
        private static void Write(TextWriter writer, ContourLine contour)
        {
            // A polyline with fewer than two vertices is dropped silently rather than written out.
            if (contour.Points.Count < 2)
            {
                return;
            }

            var layerName = contour.IsMaster
                                ? MasterLayer
                                : MinorLayer;
            var elevationText = FormatNumber(contour.Elevation);

            WriteGroupCode(writer, 0, "POLYLINE");
            WriteGroupCode(writer, 8, layerName);
            // 66=1 announces that VERTEX entities follow, terminated by SEQEND.
            WriteGroupCode(writer, 66, "1");
            WriteGroupCode(writer, 10, "0.0");
            WriteGroupCode(writer, 20, "0.0");
            WriteGroupCode(writer, 30, "0.0");
            WriteGroupCode(writer, 70, (Polyline3DFlag | (contour.IsClosed
                                                              ? ClosedFlag
                                                              : 0)).ToString(Invariant));

            foreach (Point2D vertex in contour.Points)
            {
                WriteGroupCode(writer, 0, "VERTEX");
                WriteGroupCode(writer, 8, layerName);
                WriteGroupCode(writer, 10, FormatNumber(vertex.X));
                WriteGroupCode(writer, 20, FormatNumber(vertex.Y));
                WriteGroupCode(writer, 30, elevationText);
                // Vertex flag 32 marks a 3D polyline vertex, to match Polyline3DFlag on the
                // parent.
                WriteGroupCode(writer, 70, "32");
            }

            WriteGroupCode(writer, 0, "SEQEND");
            WriteGroupCode(writer, 8, layerName);
        }

        private static string FormatNumber(double value) =>
            value.ToString("R", Invariant);

        /// <summary>
        /// Every DXF item is a pair of lines: the group code, then its value.
        /// </summary>
        private static void WriteGroupCode(TextWriter writer, int groupCode, string value)
        {
            writer.WriteLine(groupCode.ToString(Invariant));
            writer.WriteLine(value);
        }

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    }
}
