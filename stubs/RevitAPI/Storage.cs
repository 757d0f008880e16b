// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
// Schemas are registered for the whole process; entities hold their field values.
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.DB.ExtensibleStorage;

public enum AccessLevel { Public }

public class Schema
{
    internal static readonly Dictionary<Guid, Schema> All = new();
    internal readonly Guid Guid;
    internal readonly Dictionary<string, Type> Fields;
    internal Schema(Guid guid, Dictionary<string, Type> fields) { Guid = guid; Fields = fields; }

    public static Schema? Lookup(Guid guid) => All.GetValueOrDefault(guid);
}

public class FieldBuilder
{
    internal FieldBuilder() { }
}

public class SchemaBuilder(Guid guid)
{
    readonly Dictionary<string, Type> fields = new();

    /// <summary>
    /// This stub ignores the schema name and the documentation, unlike Revit, which keeps both on
    /// the finished schema.
    /// </summary>
    public SchemaBuilder SetSchemaName(string schemaName) => this;
    public SchemaBuilder SetDocumentation(string documentation) => this;
    public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) => this;
    public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) => this;

    public FieldBuilder AddSimpleField(string fieldName, Type fieldType) =>
        fields.TryAdd(fieldName, fieldType) ? new() : throw Arg("The field already exists.");

    public Schema Finish()
    {
        if (Schema.All.ContainsKey(guid)) throw Op("A schema with this GUID already exists.");
        return Schema.All[guid] = new(guid, new(fields));
    }
}

public class Entity
{
    internal readonly Schema? Schema;
    internal readonly Dictionary<string, object?> Fields;

    public Entity(Schema schema) : this(schema, new()) { }
    internal Entity(Schema? schema, Dictionary<string, object?> fields) { Schema = schema; Fields = fields; }

    public bool IsValid() => Schema != null;
    public void Set<FieldType>(string fieldName, FieldType value) => Fields[Field<FieldType>(fieldName)] = value;
    public FieldType Get<FieldType>(string fieldName) => Fields.TryGetValue(Field<FieldType>(fieldName), out var v) ? (FieldType)v! : default!;

    string Field<T>(string name) =>
        (Schema ?? throw Op("The entity is not valid.")).Fields.GetValueOrDefault(name) == typeof(T)
            ? name : throw Arg($"The schema has no field {name} of type {typeof(T).Name}.");
}
