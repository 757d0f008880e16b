using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using Localization;

namespace ContourExport;

/// <summary>
/// Loads the ribbon icons embedded in the assembly. The bitmap is read completely with
/// <cite>OnLoad</cite> and frozen with <cite>Freeze</cite>, so it can be used from any thread.
/// </summary>
internal static class IconLoader
{
    private const string ResourcePrefix = "CYMERIX.TopoMap.Revit.Resources.Icons.topomap-";

    public static System.Windows.Media.ImageSource? LoadIcon(int size)
    {
        using Stream? stream = typeof(IconLoader).Assembly.GetManifestResourceStream(StringTable.GetString35() + size + StringTable.GetString36());
        // A missing size returns null, leaving the button without that image.
        if (stream == null)
        {
            return null;
        }

        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        // OnLoad reads the whole stream during EndInit, so the bitmap stays usable after the
        // stream is disposed.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.StreamSource = stream;
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }
}
