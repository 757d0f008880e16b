// Stand-in Revit host for running the add-in on this machine (not Revit). It does the host's part:
// reads an .addin manifest, loads the add-in's assembly, calls OnStartup with a
// UIControlledApplication, prints what the ribbon got (a dialog the add-in shows is printed by the
// Revit API stand-in), then raises Idling. A self-test (CYMERIX_TOPOMAP_SELFTEST) runs inside the
// first Idling and ends the process itself; otherwise the host calls OnShutdown and exits.
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: RevitHost <manifest.addin>");
    return 2;
}

string manifest = Path.GetFullPath(args[0]);
XElement addIn = XDocument.Load(manifest).Root!.Elements("AddIn").First(e => (string?)e.Attribute("Type") == "Application");
Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(manifest)!, (string)addIn.Element("Assembly")!));
var application = (IExternalApplication)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName")!, true)!)!;

var ui = new UIApplication(new Application());
var controlled = new UIControlledApplication(ui);
Console.WriteLine("OnStartup: " + application.OnStartup(controlled));
foreach (string tab in controlled.RibbonTabNames)
    foreach (RibbonPanel panel in controlled.GetRibbonPanels(tab))
    {
        Console.WriteLine($"ribbon: {tab} / {panel.Name}");
        foreach (PushButton button in panel.GetItems().OfType<PushButton>())
            Console.WriteLine($"  button {button.Name}: {button.ClassName} in {Path.GetFileName(button.AssemblyName)}");
    }

for (int i = 0; i < 5; i++)
{
    ui.RaiseIdling();
    Thread.Sleep(200);
}
Console.WriteLine("OnShutdown: " + application.OnShutdown(controlled));
return 0;
