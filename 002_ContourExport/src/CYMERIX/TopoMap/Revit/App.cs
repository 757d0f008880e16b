/*
 * Registers the add-in with Revit. At startup it installs the assembly resolver and the self-test
 * hook, then builds a ribbon panel holding one push button that runs CreateTopoCommand. At
 * shutdown it removes the resolver. A ribbon error is shown in a dialog and makes startup return
 * Failed.
 */
using System.Linq;
using Autodesk.Revit.UI;
using Localization;

namespace CYMERIX.TopoMap.Revit;

/// <summary>Revit add-in entry point: builds the CYMERIX ribbon tab with the TopoMap button.</summary>
public class App : IExternalApplication
{
    /// <summary>Ribbon tab name.</summary>
    public const string TabName = "CYMERIX";

    /// <summary>Ribbon panel name.</summary>
    public const string PanelName = "Topografía";

    public Result OnStartup(UIControlledApplication application)
    {
        // Hooked first so that assemblies needed by the later steps can be resolved; a repeated
        // call does nothing.
        ContourExport.AssemblyResolver.Hook();
        ContourExport.SelfTestRunner.Register(application);
        try
        {
            AddRibbon(application);
            return Result.Succeeded;
        }
        catch (System.Exception ex)
        {
            TaskDialog.Show(StringTable.GetString0(), StringTable.GetString1() + ex.Message);
            return Result.Failed;
        }
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        ContourExport.AssemblyResolver.Unhook();
        return Result.Succeeded;
    }

    private static void AddRibbon(UIControlledApplication a)
    {
        // Revit throws if the tab already exists.
        try { a.CreateRibbonTab(StringTable.GetString2()); }
        catch (Autodesk.Revit.Exceptions.ArgumentException) { }

        // Reuses an existing panel of the same name on the tab, so a second startup pass does not
        // add a duplicate panel.
        RibbonPanel? panel = a.GetRibbonPanels(StringTable.GetString2())
            .FirstOrDefault(p => p.Name == StringTable.GetString3());
        panel ??= a.CreateRibbonPanel(StringTable.GetString2(), StringTable.GetString3());

        // Revit creates the command by its full type name from this assembly's file. An icon is
        // null when its embedded resource is missing.
        PushButtonData button = new(
            StringTable.GetString4(),
            StringTable.GetString5(),
            typeof(App).Assembly.Location,
            typeof(Commands.CreateTopoCommand).FullName!)
        {
            ToolTip = StringTable.GetString6(),
            LongDescription = StringTable.GetString7(),
            LargeImage = ContourExport.IconLoader.LoadIcon(32),
            Image = ContourExport.IconLoader.LoadIcon(16)
        };
        panel.AddItem(button);
    }
}
