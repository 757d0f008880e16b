// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
// The host makes `new UIApplication(new Application())`, then `new UIControlledApplication(ui)`
// for the add-in's OnStartup, and calls ui.RaiseIdling() when it is idle.
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using static Autodesk.Revit.Exceptions.Throw;

namespace Autodesk.Revit.UI;

public enum Result { Succeeded, Failed, Cancelled }
public enum TaskDialogResult { None, Close }

public interface IExternalApplication
{
    Result OnStartup(UIControlledApplication application);
    Result OnShutdown(UIControlledApplication application);
}

public interface IExternalCommand
{
    Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
}

public class ExternalCommandData(UIApplication application)
{
    public UIApplication Application { get; } = application;
}

public class UIDocument(Document document)
{
    public Document Document { get; } = document;
}

public class UIApplication(Application application)
{
    public Application Application { get; } = application;
    public UIDocument? ActiveUIDocument { get; set; }
    public event EventHandler<IdlingEventArgs>? Idling;

    // Stand-in only: the host raises Idling with this UIApplication as sender.
    public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());
}

public class UIControlledApplication(UIApplication application)
{
    readonly Dictionary<string, List<RibbonPanel>> tabs = new();

    // Shares the UIApplication's event, so a handler added here can be removed there.
    public event EventHandler<IdlingEventArgs>? Idling { add => application.Idling += value; remove => application.Idling -= value; }

    // Stand-in only: lets the host find the buttons.
    public IReadOnlyCollection<string> RibbonTabNames => tabs.Keys;

    public void CreateRibbonTab(string tabName)
    {
        if (!tabs.TryAdd(tabName, new())) throw Arg($"The tab {tabName} already exists.");
    }

    public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
    {
        var panels = Tab(tabName);
        if (panels.Any(p => p.Name == panelName)) throw Arg($"The panel {panelName} already exists.");
        var panel = new RibbonPanel(panelName);
        panels.Add(panel);
        return panel;
    }

    public List<RibbonPanel> GetRibbonPanels(string tabName) => Tab(tabName).ToList();

    List<RibbonPanel> Tab(string name) => tabs.TryGetValue(name, out var p) ? p : throw Arg($"There is no tab {name}.");
}

public class RibbonPanel
{
    readonly List<RibbonItem> items = new();
    internal RibbonPanel(string name) => Name = name;
    public string Name { get; }

    public RibbonItem AddItem(RibbonItemData itemData)
    {
        if (items.Any(i => i.Name == itemData.Name)) throw Arg($"The item {itemData.Name} already exists.");
        var item = new PushButton((PushButtonData)itemData);
        items.Add(item);
        return item;
    }

    public IList<RibbonItem> GetItems() => items.ToList();
}

public class RibbonItemData
{
    internal readonly string Name, Text;
    internal RibbonItemData(string name, string text) { Name = name; Text = text; }
    public string? ToolTip { get; set; }
    public string? LongDescription { get; set; }
}

public class ButtonData : RibbonItemData
{
    internal ButtonData(string name, string text) : base(name, text) { }
    public ImageSource? Image { get; set; }
    public ImageSource? LargeImage { get; set; }
}

// The host creates className from the file assemblyName when the button is pressed.
public class PushButtonData(string name, string text, string assemblyName, string className) : ButtonData(name, text)
{
    internal readonly string AssemblyName = assemblyName, ClassName = className;
}

public class RibbonItem
{
    internal RibbonItem(string name) => Name = name;
    public string Name { get; }
}

public class PushButton : RibbonItem
{
    internal PushButton(PushButtonData data) : base(data.Name) { AssemblyName = data.AssemblyName; ClassName = data.ClassName; }
    public string AssemblyName { get; }
    public string ClassName { get; }
}

// Prints the dialog instead of showing it, so a headless run never waits.
public static class TaskDialog
{
    public static TaskDialogResult Show(string title, string mainInstruction)
    {
        Console.WriteLine($"[TaskDialog] {title}: {mainInstruction}");
        return TaskDialogResult.Close;
    }
}
