// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
// A document is a dictionary of elements by id; every change records an undo action in the
// open transaction, so rollback (of a transaction or a group) restores the same objects.
using System.Collections;
using Autodesk.Revit.ApplicationServices;
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.DB;

public enum UnitSystem { Metric, Imperial }
public enum GraphicsStyleType { Projection }
public enum BuiltInCategory { OST_Mass = -2003400, OST_Lines, OST_PrimaryTopographyContours, OST_SecondaryTopographyContours }
public enum BuiltInParameter { ALL_MODEL_INSTANCE_COMMENTS, DPART_MATERIAL_ID_PARAM, HOST_AREA_COMPUTED, TOPOSOLID_SUBDIVIDE_HEIGHT }

public class Document
{
    internal readonly Dictionary<long, Element> Items = new();
    internal Transaction? Tx;
    internal TransactionGroup? Group;
    long next = 1;
    bool seeding = true;

    internal Document(Application application)
    {
        Application = application;
        Create = new(this);
        Settings = new(this);
        Add(new Level(this, 0) { Name = "Level 1" });
        Add(new ToposolidType(this) { Name = "Toposolid" });
        ProjectInformation = Add(new ProjectInfo(this));
        ActiveProjectLocation = Add(new ProjectLocation(this));
        SiteLocation = Add(new SiteLocation(this));
        seeding = false;
    }

    public Application Application { get; }
    public Creation.Document Create { get; }
    public Settings Settings { get; }
    public ProjectInfo ProjectInformation { get; }
    public ProjectLocation ActiveProjectLocation { get; }
    public SiteLocation SiteLocation { get; }
    public bool IsFamilyDocument => false;
    public View? ActiveView => null;

    public Element? GetElement(ElementId id) => Items.GetValueOrDefault(id.Value);

    // Stand-in only: posts a failure to the open transaction; it reaches the transaction's
    // IFailuresPreprocessor at Commit. An error left unresolved rolls the transaction back.
    public void PostFailure(FailureSeverity severity, string description, params ElementId[] failingElementIds) =>
        (Tx ?? throw Op("No transaction is open.")).Fails.Add(new(severity, description, failingElementIds));

    internal long NewId() => next++;

    internal void Record(Action undo)
    {
        if (Tx != null) Tx.Log.Add(undo);
        else if (!seeding) throw Op("The document cannot be modified outside an open transaction.");
    }

    internal T Add<T>(T e) where T : Element
    {
        var id = NewId();
        Record(() => { Items.Remove(id); e.Valid = false; });
        e.Id = new(id);
        e.Valid = true;
        Items[id] = e;
        return e;
    }

    /// <summary>
    /// Returns nothing here, while Revit returns the ids of every element it deleted.
    /// </summary>
    public void Delete(ElementId id)
    {
        if (!Items.TryGetValue(id.Value, out var e)) return;
        Record(() => { Items[id.Value] = e; e.Valid = true; });
        Items.Remove(id.Value);
        e.Valid = false;
        // A host toposolid takes its subdivisions with it.
        foreach (var sub in Items.Values.OfType<Toposolid>().Where(t => t.HostTopoId == id).ToList())
            Delete(sub.Id);
    }
}

// Property store whose changes are undone with the transaction.
internal sealed class Bag(Document doc)
{
    readonly Dictionary<string, object?> d = new();

    public T? Get<T>(string key) => d.TryGetValue(key, out var v) && v is T t ? t : default;

    public void Set(string key, object? value)
    {
        var had = d.TryGetValue(key, out var old);
        doc.Record(() => { if (had) d[key] = old; else d.Remove(key); });
        d[key] = value;
    }

    public Bag Copy()
    {
        var b = new Bag(doc);
        foreach (var kv in d) b.d[kv.Key] = kv.Value;
        return b;
    }
}

public sealed class ElementId(long id)
{
    public static ElementId InvalidElementId { get; } = new(-1);
    public long Value { get; } = id;
    public override bool Equals(object? obj) => obj is ElementId e && e.Value == Value;
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value.ToString();
    public static bool operator ==(ElementId? a, ElementId? b) => a?.Value == b?.Value;
    public static bool operator !=(ElementId? a, ElementId? b) => !(a == b);
}

public class ElementSet;

public class FilteredElementCollector(Document document) : IEnumerable<Element>
{
    /// <summary>
    /// With no filter applied this stub yields every element, while Revit throws when an unfiltered
    /// collector is iterated.
    /// </summary>
    readonly List<Func<Element, bool>> filters = new();

    FilteredElementCollector With(Func<Element, bool> f) { filters.Add(f); return this; }

    public FilteredElementCollector OfClass(Type type) => With(type.IsInstanceOfType);
    public FilteredElementCollector OfCategory(BuiltInCategory category) => With(e => e.Cat == category);
    public FilteredElementCollector WhereElementIsNotElementType() => With(e => e is not ElementType);
    public int GetElementCount() => this.Count();

    // A snapshot in id order, so callers may change the document while they iterate.
    public IEnumerator<Element> GetEnumerator() =>
        document.Items.Values.Where(e => filters.All(f => f(e))).OrderBy(e => e.Id.Value).ToList().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class Settings
{
    internal Settings(Document document) => Categories = new(document);
    public Categories Categories { get; }
}

public class Categories
{
    readonly Document doc;
    readonly Dictionary<BuiltInCategory, Category> map = new();

    internal Categories(Document document)
    {
        doc = document;
        foreach (var c in Enum.GetValues<BuiltInCategory>())
            map[c] = new(document, c.ToString()[4..], new((long)c));
    }

    public Category get_Item(BuiltInCategory categoryId) =>
        map.TryGetValue(categoryId, out var c) ? c : throw Arg("No such category.");

    public Category NewSubcategory(Category parentCategory, string name)
    {
        var subs = parentCategory.SubCategories.Map;
        if (subs.ContainsKey(name)) throw Arg("The subcategory name is already in use.");
        var c = new Category(doc, name, new(doc.NewId()));
        doc.Record(() => subs.Remove(name));
        subs[name] = c;
        return c;
    }
}

public class Category
{
    readonly Bag b;
    internal readonly GraphicsStyle Style;
    public string Name { get; }

    internal Category(Document doc, string name, ElementId id)
    {
        b = new(doc);
        Id = id;
        Name = name;
        Style = doc.Add(new GraphicsStyle(doc));
        Style.Name = name;
    }

    public ElementId Id { get; }
    public CategoryNameMap SubCategories { get; } = new();
    public Color? LineColor { get => b.Get<Color>("color"); set => b.Set("color", value); }

    public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) =>
        b.Set("weight", lineWeight is >= 1 and <= 16 ? lineWeight : throw Arg("Line weight must be 1 to 16."));

    public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) => Style;

    public static Category GetCategory(Document document, BuiltInCategory categoryId) =>
        document.Settings.Categories.get_Item(categoryId);
}

public class CategoryNameMap
{
    internal readonly Dictionary<string, Category> Map = new();
    public bool Contains(string key) => Map.ContainsKey(key);
    public Category? get_Item(string key) => Map.GetValueOrDefault(key);
}
