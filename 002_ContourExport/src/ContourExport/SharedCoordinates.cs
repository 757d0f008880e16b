/*
 * Converts between the project's active location and metres in a UTM zone. ReadSharedCoordinates
 * and BuildPlacement only query the location. WritePlacement changes the location inside one
 * transaction whose failures go through a FailurePreprocessor, and it stores the placement in an
 * extensible-storage entity on the project information. MeasureDeviation checks the result against
 * expected points. The schema is created on the first write and looked up by its GUID on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.UI.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Localization;

namespace ContourExport;

/// <summary>
/// Shared coordinates of the Revit project: reads them, derives the model placement in a
/// UTM zone, writes the placement and site location, and stores the metadata in an
/// extensible storage <see cref="Schema"/> on the project information.
/// </summary>
internal static class SharedCoordinates
{
    public const string Title = "CYMERIX TopoMap - Coordenadas compartidas";

    /// <summary>
    /// Length in internal units of the probe along model X that is used to derive the rotation
    /// angle.
    /// </summary>
    private const double ProbeDistance = 1000d;

    /// <summary>Schema with the shared coordinates written by TopoMap.</summary>
    private static readonly Guid TopoMapSchemaGuid = new(StringTable.GetString34());

    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>Shared coordinates of the active project and whether TopoMap set them.</summary>
    public static ProjectCoordinates ReadSharedCoordinates(Document document)
    {
        ProjectPosition position = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
        var coordinates = new ProjectCoordinates
        {
            Easting = UnitConverter.InternalToMeters(position.EastWest),
            Northing = UnitConverter.InternalToMeters(position.NorthSouth),
            Elevation = UnitConverter.InternalToMeters(position.Elevation),
            AngleDegrees = position.Angle * 180.0 / Math.PI
        };
        // Tolerances are 0.001 m and 1e-9 rad, so a project whose origin maps to all zeros reads
        // as having no shared coordinates.
        coordinates.HasSharedCoordinates = Math.Abs(coordinates.Easting) > 0.001
            || Math.Abs(coordinates.Northing) > 0.001
            || Math.Abs(coordinates.Elevation) > 0.001
            || Math.Abs(position.Angle) > 1e-9;

        Entity? entity = ReadTopoMapEntity(document);
        // The stored entity counts only when the coordinates are non-zero, so a project whose
        // location was reset to zero after a write reads as not set by TopoMap.
        if (entity != null && coordinates.HasSharedCoordinates)
        {
            coordinates.SetByTopoMap = true;
            coordinates.Zone = entity.Get<string>(StringTable.GetString16());
            coordinates.Date = entity.Get<string>(StringTable.GetString17());
        }

        return coordinates;
    }

    /// <summary>Placement of the model in the UTM zone from the origin and rotation of the shared project.</summary>
    public static ModelPlacement BuildPlacement(Document document, UtmZone zone, List<string> warnings)
    {
        ProjectLocation location = document.ActiveProjectLocation;
        ProjectPosition origin = location.GetProjectPosition(XYZ.Zero);
        ProjectPosition unitX = location.GetProjectPosition(new XYZ(ProbeDistance, 0.0, 0.0));
        // The angle comes from where the probe lands. If the origin maps to (0,0) and the probe
        // maps to east 866, north 500, then atan2(500, 866) gives 30 degrees.
        double angle = Math.Atan2(unitX.NorthSouth - origin.NorthSouth, unitX.EastWest - origin.EastWest);

        // Any rotation above 1e-6 rad is reported in degrees through the warnings list.
        if (Math.Abs(angle) > 1e-6)
        {
            warnings.Add(string.Format(Invariant, StringTable.GetString18(), angle * 180.0 / Math.PI));
        }

        return ModelPlacement.FromSharedFrame(
            zone,
            UnitConverter.InternalToMeters(origin.EastWest),
            UnitConverter.InternalToMeters(origin.NorthSouth),
            UnitConverter.InternalToMeters(origin.Elevation),
            angle,
            warnings);
    }

    /// <summary>Moves the shared origin to the placement in the UTM zone, sets the site location and records the metadata.</summary>
    public static bool WritePlacement(Document document, ModelPlacement placement, GeoPoint center, string sourcePath, FailurePreprocessor failures)
    {
        // Move/rotate and lat/long changed
        failures.Label = StringTable.GetString19();
        using var transaction = new Transaction(document, StringTable.GetString20());
        transaction.Start();
        // From here the handler can delete warnings, delete failing elements or force a rollback,
        // and a rollback makes Commit report failure.
        failures.ConfigureTransaction(transaction);

        // The rotation is written as zero whatever angle BuildPlacement measured.
        document.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, new ProjectPosition(
            UnitConverter.MetersToInternal(placement.ReferenceEasting),
            UnitConverter.MetersToInternal(placement.ReferenceNorthing),
            UnitConverter.MetersToInternal(placement.ElevationOffset),
            0.0));

        var site = document.SiteLocation;
        if (site != null)
        {
            // Revit holds latitude and longitude in radians, while the centre is given in degrees.
            site.Latitude = center.Latitude * Math.PI / 180.0;
            site.Longitude = center.Longitude * Math.PI / 180.0;
        }

        // Written inside the same transaction, so a rollback discards the metadata together with
        // the move.
        WriteTopoMapEntity(document, placement, sourcePath);

        bool committed = transaction.Commit() == TransactionStatus.Committed;
        // Cleared after the commit so that later transactions using the same handler get messages
        // without the prefix.
        failures.Label = null;
        return committed;
    }

    /// <summary>Projects the local points through the shared coordinates and measures the discrepancy with the expected points.</summary>
    public static PlacementDeviation MeasureDeviation(Document document, IEnumerable<KeyValuePair<Point3D, Point3D>> pairs)
    {
        // With no pairs, Count and both maxima stay 0.
        var result = new PlacementDeviation();
        ProjectLocation location = document.ActiveProjectLocation;
        foreach (KeyValuePair<Point3D, Point3D> pair in pairs)
        {
            Point3D local = pair.Key;
            Point3D expected = pair.Value;
            ProjectPosition projected = location.GetProjectPosition(new XYZ(
                UnitConverter.MetersToInternal(local.X), UnitConverter.MetersToInternal(local.Y), UnitConverter.MetersToInternal(local.Z)));

            // Horizontal error is the planar distance: a point 3 m off to the east and 4 m off to
            // the north gives 5 m. Vertical error is tracked separately.
            double distance = Math.Sqrt(Math.Pow(UnitConverter.InternalToMeters(projected.EastWest) - expected.X, 2)
                + Math.Pow(UnitConverter.InternalToMeters(projected.NorthSouth) - expected.Y, 2));
            double delta = Math.Abs(UnitConverter.InternalToMeters(projected.Elevation) - expected.Z);
            result.MaxHorizontalDeviation = Math.Max(result.MaxHorizontalDeviation, distance);
            result.MaxVerticalDeviation = Math.Max(result.MaxVerticalDeviation, delta);
            result.Count++;
        }

        return result;
    }

    private static Schema GetSchema()
    {
        // Lookup returns a schema the session already knows, which avoids building a second schema
        // with the same GUID.
        Schema? schema = Schema.Lookup(TopoMapSchemaGuid);
        if (schema != null)
        {
            return schema;
        }

        var builder = new SchemaBuilder(TopoMapSchemaGuid);
        builder.SetSchemaName(StringTable.GetString21());
        builder.SetDocumentation(StringTable.GetString22());
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        // Every field is a string, so numbers are stored as invariant-culture text.
        foreach (string field in new[]
        {
            StringTable.GetString16(), StringTable.GetString23(), StringTable.GetString24(), StringTable.GetString25(),
            StringTable.GetString26(), StringTable.GetString27(), StringTable.GetString17(), StringTable.GetString28()
        })
        {
            builder.AddSimpleField(field, typeof(string));
        }
        return builder.Finish();
    }

    private static Entity? ReadTopoMapEntity(Document document)
    {
        Schema? schema = Schema.Lookup(TopoMapSchemaGuid);
        // Reading never creates the schema. With no schema registered, nothing has been written.
        if (schema == null || document.ProjectInformation == null)
        {
            return null;
        }
        Entity entity = document.ProjectInformation.GetEntity(schema);
        // An entity that is not valid means the project information holds no data for this schema.
        return entity != null && entity.IsValid() ? entity : null;
    }

    private static void WriteTopoMapEntity(Document document, ModelPlacement placement, string? sourcePath)
    {
        if (document.ProjectInformation == null)
        {
            return;
        }

        // A new entity replaces any entity stored earlier for the schema.
        var entity = new Entity(GetSchema());
        entity.Set(StringTable.GetString16(), placement.Zone.ToString());
        entity.Set(StringTable.GetString23(), StringTable.GetString29() + placement.Zone.ToString() + StringTable.GetString30() + placement.Zone.Epsg.ToString(Invariant) + StringTable.GetString31());
        // Invariant culture keeps the decimal separator independent of the user's locale.
        entity.Set(StringTable.GetString24(), placement.ReferenceEasting.ToString(StringTable.GetString32(), Invariant));
        entity.Set(StringTable.GetString25(), placement.ReferenceNorthing.ToString(StringTable.GetString32(), Invariant));
        entity.Set(StringTable.GetString26(), placement.ElevationOffset.ToString(StringTable.GetString32(), Invariant));
        entity.Set(StringTable.GetString27(), sourcePath ?? string.Empty);
        // Local time, not UTC.
        entity.Set(StringTable.GetString17(), DateTime.Now.ToString(StringTable.GetString33(), Invariant));
        entity.Set(StringTable.GetString28(), typeof(SharedCoordinates).Assembly.GetName().Version?.ToString() ?? string.Empty);
        document.ProjectInformation.SetEntity(entity);
    }
}
