// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
// Element state lives in a Bag so that every change is undone with its transaction.
using Autodesk.Revit.DB.ExtensibleStorage;
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.DB;

public class Element
{
    internal readonly Document Doc;
    internal Bag B;
    internal bool Valid;
    internal BuiltInCategory? Cat;

    internal Element(Document doc) { Doc = doc; B = new(doc); }

    public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
    public bool IsValidObject => Valid;
    public virtual string Name { get => B.Get<string>("name") ?? ""; set => B.Set("name", value); }

    public Parameter? get_Parameter(BuiltInParameter parameterId) =>
        ParamType(parameterId) is { } t ? new(this, parameterId, t) : null;

    internal virtual Type? ParamType(BuiltInParameter id) => null;

    // Entities are stored and handed out as copies of their field values.
    public Entity GetEntity(Schema schema) =>
        B.Get<Dictionary<string, object?>>("es" + schema.Guid) is { } f ? new(schema, new(f)) : new(null, new());

    public void SetEntity(Entity entity) =>
        B.Set("es" + (entity.Schema ?? throw Arg("The entity is not valid.")).Guid, new Dictionary<string, object?>(entity.Fields));

    public GeometryObject GetGeometryObjectFromReference(Reference reference) =>
        reference.Owner == Id ? reference.Target : throw Arg("The reference belongs to another element.");
}

public class Reference
{
    internal readonly ElementId Owner;
    internal readonly GeometryObject Target;
    internal Reference(Element owner, GeometryObject target) { Owner = owner.Id; Target = target; }
}

public class HostObject : Element
{
    internal HostObject(Document doc) : base(doc) { }
}

public static class HostObjectUtils
{
    public static IList<Reference> GetTopFaces(HostObject hostObject) =>
        hostObject is Toposolid t ? [new Reference(t, new Face(t.Top))] : [];
}

// A document made through the API is shown in no view, so it has no active view.
public class View : Element
{
    internal View(Document doc) : base(doc) { }
    /// <summary>
    /// Always false in this stub, while Revit reports whether the category is hidden in the view.
    /// </summary>
    public bool GetCategoryHidden(ElementId categoryId) => false;
}

public class DirectShape : Element
{
    DirectShape(Document doc, BuiltInCategory category) : base(doc) => Cat = category;

    public static DirectShape CreateElement(Document document, ElementId categoryId) =>
        Enum.IsDefined((BuiltInCategory)categoryId.Value)
            ? document.Add(new DirectShape(document, (BuiltInCategory)categoryId.Value))
            : throw Arg("The category is not valid for a direct shape.");

    public void SetShape(IList<GeometryObject> shape) => B.Set("shape", shape.ToList());

    internal override Type? ParamType(BuiltInParameter id) => id == BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS ? typeof(string) : null;
}

public class ElementType : Element
{
    internal ElementType(Document doc) : base(doc) { }

    public ElementType Duplicate(string name)
    {
        if (new FilteredElementCollector(Doc).OfClass(GetType()).Any(e => e.Name == name))
            throw Arg("The name is already in use.");
        var copy = (ElementType)MemberwiseClone();
        copy.B = B.Copy();
        Doc.Add(copy).Name = name;
        return copy;
    }
}

public class Parameter
{
    readonly Element e;
    readonly BuiltInParameter id;
    readonly Type type;

    internal Parameter(Element element, BuiltInParameter parameterId, Type storage) { e = element; id = parameterId; type = storage; }

    public bool IsReadOnly => id == BuiltInParameter.HOST_AREA_COMPUTED;
    public bool Set(string value) => Put(value);
    public bool Set(double value) => Put(value);
    public bool Set(ElementId value) => Put(value);

    // Area is computed from the boundary loops, in square feet.
    public double AsDouble() => IsReadOnly && e is Toposolid t ? t.Area() : e.B.Get<double>("p" + id);

    bool Put(object value)
    {
        if (IsReadOnly || value.GetType() != type) return false;
        e.B.Set("p" + id, value);
        return true;
    }
}

public class Level : Element
{
    internal Level(Document doc, double elevation) : base(doc) => Elevation = elevation;
    /// <summary>
    /// Read-only here, though Revit's Level.Elevation can also be set.
    /// </summary>
    public double Elevation { get; }
}

public class ToposolidType : ElementType
{
    internal ToposolidType(Document doc) : base(doc) { }

    // The setting handed out is a copy: changes reach the type through SetContourSetting.
    public ContourSetting GetContourSetting() => new(B.Get<ContourSettingItem[]>("contours") ?? []);
    public void SetContourSetting(ContourSetting setting) => B.Set("contours", setting.Items.ToArray());
}

public class ContourSetting
{
    internal readonly List<ContourSettingItem> Items;
    internal ContourSetting(IEnumerable<ContourSettingItem> items) => Items = items.ToList();

    public IList<ContourSettingItem> GetContourSettingItems() => Items.ToList();
    public void RemoveItem(ContourSettingItem item) => Items.Remove(item);

    public ContourSettingItem AddContourRange(double start, double stop, double step, ElementId subcategoryId)
    {
        if (step <= 0 || stop < start) throw Arg("The contour range is not valid.");
        var item = new ContourSettingItem(start, stop, step, subcategoryId);
        Items.Add(item);
        return item;
    }
}

public class ContourSettingItem
{
    internal readonly double Start, Stop;
    internal readonly ElementId SubcategoryId;
    internal ContourSettingItem(double start, double stop, double step, ElementId sub) { Start = start; Stop = stop; Step = step; SubcategoryId = sub; }
    public double Step { get; }
}

public class Toposolid : HostObject
{
    internal readonly List<CurveLoop> Loops;
    internal readonly List<XYZ> Points;
    internal readonly ElementId TypeId, LevelId;

    Toposolid(Document doc, IList<CurveLoop> loops, List<XYZ> points, ElementId typeId, ElementId levelId, ElementId host) : base(doc)
    {
        if (loops.Count == 0 || loops.Any(l => !l.Closed)) throw Arg("The profile loops must be closed.");
        Loops = loops.ToList();
        Points = points;
        TypeId = typeId;
        LevelId = levelId;
        HostTopoId = host;
    }

    public ElementId HostTopoId { get; }

    // Keeps the points (feet, absolute Z) and the boundary loops. Points that span no surface are
    // reported as an error failure at Commit, naming the new toposolid.
    public static Toposolid Create(Document document, IList<CurveLoop> profiles, IList<XYZ> points, ElementId topoTypeId, ElementId levelId)
    {
        if (document.GetElement(topoTypeId) is not ToposolidType) throw Arg("topoTypeId is not a toposolid type.");
        if (document.GetElement(levelId) is not Level) throw Arg("levelId is not a level.");
        var t = document.Add(new Toposolid(document, profiles, points.ToList(), topoTypeId, levelId, ElementId.InvalidElementId));
        if (Flat(t.Points)) document.PostFailure(FailureSeverity.Error, "The toposolid's points do not form a surface.", t.Id);
        return t;
    }

    // A subdivision shares its host's points and type.
    public Toposolid CreateSubDivision(Document document, IList<CurveLoop> profiles) =>
        document.Add(new Toposolid(document, profiles, Points, TypeId, LevelId, Id));

    internal override Type? ParamType(BuiltInParameter id) => id switch
    {
        BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS => typeof(string),
        BuiltInParameter.HOST_AREA_COMPUTED => typeof(double),
        BuiltInParameter.DPART_MATERIAL_ID_PARAM when HostTopoId != ElementId.InvalidElementId => typeof(ElementId),
        BuiltInParameter.TOPOSOLID_SUBDIVIDE_HEIGHT when HostTopoId != ElementId.InvalidElementId => typeof(double),
        _ => null,
    };

    internal List<List<XYZ>> Polys => Loops.Select(l => l.Curves.Select(c => c.At(0)).ToList()).ToList();
    internal double Area() => Poly.Area(Polys);

    // Top face: the Delaunay triangles of the kept points whose centre lies inside the loops.
    List<XYZ[]>? top;
    internal List<XYZ[]> Top()
    {
        if (top != null) return top;
        var polys = Polys;
        return top = Tin.Triangulate(Points).Where(t => Poly.Inside(polys, t[0].Mix(1.0 / 3, t[1], 1.0 / 3).Mix(1, t[2], 1.0 / 3))).ToList();
    }

    // True when the points have fewer than three distinct plan positions or lie on one line.
    static bool Flat(List<XYZ> p)
    {
        var a = p.FirstOrDefault();
        var b = a == null ? null : p.FirstOrDefault(q => q.PlanDistanceTo(a) > Curve.Tol);
        return b == null || !p.Any(c => Math.Abs((b.X - a!.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) > Curve.Tol * b.PlanDistanceTo(a));
    }
}

public class Material : Element
{
    internal Material(Document doc) : base(doc) { }

    public Color? Color { get => B.Get<Color>("color"); set => B.Set("color", value); }
    public Color? SurfaceForegroundPatternColor { get => B.Get<Color>("pattern"); set => B.Set("pattern", value); }

    public static ElementId Create(Document document, string name)
    {
        if (new FilteredElementCollector(document).OfClass(typeof(Material)).Any(m => m.Name == name))
            throw Arg("The material name is already in use.");
        var m = document.Add(new Material(document));
        m.Name = name;
        return m.Id;
    }
}

public class Color(byte red, byte green, byte blue)
{
    internal readonly byte Red = red, Green = green, Blue = blue;
}

public class GraphicsStyle : Element
{
    internal GraphicsStyle(Document doc) : base(doc) { }
}

public class SketchPlane : Element
{
    internal readonly Plane Plane;
    SketchPlane(Document doc, Plane plane) : base(doc) => Plane = plane;
    public static SketchPlane Create(Document document, Plane plane) => document.Add(new SketchPlane(document, plane));
}

public class CurveElement : Element
{
    internal CurveElement(Document doc, Curve curve) : base(doc) { GeometryCurve = curve; Cat = BuiltInCategory.OST_Lines; }

    public Curve GeometryCurve { get; }

    public Element LineStyle
    {
        get => B.Get<Element>("style") ?? Doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines).Style;
        set => B.Set("style", value as GraphicsStyle ?? throw Arg("The line style must be a graphics style."));
    }
}

public class ModelCurve : CurveElement
{
    internal ModelCurve(Document doc, Curve curve) : base(doc, curve) { }
}

public class GroupType : ElementType
{
    internal GroupType(Document doc) : base(doc) { }
}

public class Group : Element
{
    internal Group(Document doc, GroupType type) : base(doc) => GroupType = type;
    public GroupType GroupType { get; }
}

public class ProjectInfo : Element
{
    internal ProjectInfo(Document doc) : base(doc) { }
}

public class SiteLocation : Element
{
    internal SiteLocation(Document doc) : base(doc) { }
    public double Latitude { get => B.Get<double>("lat"); set => B.Set("lat", value); }
    public double Longitude { get => B.Get<double>("lon"); set => B.Set("lon", value); }
}

public class ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
{
    public double EastWest { get; } = eastWest;
    public double NorthSouth { get; } = northSouth;
    public double Elevation { get; } = elevation;
    public double Angle { get; } = angle;
}

// Holds the shared position of the internal origin; a point's position adds the point rotated
// by the angle (elevation adds Z).
public class ProjectLocation : Element
{
    internal ProjectLocation(Document doc) : base(doc) { }

    public ProjectPosition GetProjectPosition(XYZ point)
    {
        var p = B.Get<ProjectPosition>("origin") ?? new(0, 0, 0, 0);
        double c = Math.Cos(p.Angle), s = Math.Sin(p.Angle);
        return new(p.EastWest + point.X * c - point.Y * s, p.NorthSouth + point.X * s + point.Y * c, p.Elevation + point.Z, p.Angle);
    }

    public void SetProjectPosition(XYZ point, ProjectPosition position)
    {
        double c = Math.Cos(position.Angle), s = Math.Sin(position.Angle);
        B.Set("origin", new ProjectPosition(position.EastWest - point.X * c + point.Y * s,
            position.NorthSouth - point.X * s - point.Y * c, position.Elevation - point.Z, position.Angle));
    }
}
