using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using CYMERIX.TopoMap.Core;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Settings;
using CYMERIX.TopoMap.Core.Updates;
using CYMERIX.TopoMap.UI.Creation;
using CYMERIX.TopoMap.UI.MapHost;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace CYMERIX.TopoMap.UI;

/// <summary>
/// The TopoMap window: the map page (MapPage beside this assembly) in a WebView2, its messages
/// handled by <see cref="MapBridge"/>. Closes with DialogResult true and Result/Options set when
/// the user confirms Create.
/// </summary>
public sealed class TopoMapWindow : Window
{
    private const string PageHost = "topomap.local";
    private readonly WebView2 view = new();
    private readonly OpenTopographyClient client = new();
    private readonly OsmContextClient osm = new();
    private readonly UpdateClient updates = new();
    private readonly MapBridge bridge;
    private bool closed;

    public TopoMapWindow(RevitContext context)
    {
        Title = "CYMERIX TopoMap";
        Width = 1280;
        Height = 820;
        Content = view;
        string exports = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CYMERIX TopoMap");
        bridge = new MapBridge(context, Post, TopoSettings.Load(), AppPaths.SettingsFile, exports,
            new DemRepository(client, new DemCache()), osm, updates);
        if (bridge.LoadWindow() is { Width: > 0, Height: > 0 } placement)
        {
            Width = placement.Width;
            Height = placement.Height;
            if (placement.Maximized)
                WindowState = WindowState.Maximized;
        }
        bridge.Created += (result, options) =>
        {
            Result = result;
            Options = options;
            DialogResult = true;
        };
        bridge.Closed += () => DialogResult = false;
        Loaded += async (_, _) => await OpenPageAsync();
        // RestoreBounds is the normal size even while maximized or minimized.
        Closing += (_, _) => bridge.SaveWindow(new WindowPlacement
        {
            Width = RestoreBounds.Width, Height = RestoreBounds.Height, Maximized = WindowState == WindowState.Maximized,
        });
        Closed += (_, _) =>
        {
            closed = true;
            bridge.Stop();
            client.Dispose();
            osm.Dispose();
            updates.Dispose();
        };
    }

    public TopoResult? Result { get; private set; }

    public CreateOptions? Options { get; private set; }

    private async Task OpenPageAsync()
    {
        try
        {
            view.CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = AppPaths.WebView2DataFolder };
            await view.EnsureCoreWebView2Async();
            string page = Path.Combine(Path.GetDirectoryName(typeof(TopoMapWindow).Assembly.Location)!, "MapPage");
            view.CoreWebView2.SetVirtualHostNameToFolderMapping(PageHost, page, CoreWebView2HostResourceAccessKind.Allow);
            // A file picked on the page comes along as an additional object that knows its path.
            view.WebMessageReceived += async (_, e) => await bridge.HandleAsync(e.WebMessageAsJson,
                e.AdditionalObjects?.OfType<CoreWebView2File>().FirstOrDefault()?.Path);
            // Links (the update's page) open in the browser, not in a window of the WebView2.
            view.CoreWebView2.NewWindowRequested += (_, e) =>
            {
                e.Handled = true;
                Process.Start(new ProcessStartInfo(e.Uri) { UseShellExecute = true });
            };
            view.CoreWebView2.Navigate("https://" + PageHost + "/index.html");
        }
        catch (Exception error) when (error is WebView2RuntimeNotFoundException or COMException)
        {
            // Without the WebView2 runtime there is no page to show.
            MessageBox.Show(this, error.Message, Title);
            Close();
        }
    }

    // Replies may come from the pipeline's threads; the WebView2 takes them on the UI thread.
    private void Post(string json) => Dispatcher.InvokeAsync(() =>
    {
        if (!closed)
            view.CoreWebView2?.PostWebMessageAsJson(json);
    });
}
