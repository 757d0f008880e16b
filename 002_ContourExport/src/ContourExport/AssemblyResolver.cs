/*
 * Answers failed assembly loads in the current AppDomain while hooked. A name ending with one
 * configured suffix is declined. A name with the configured prefix is first matched against the
 * assemblies already loaded and then looked for in the host's base directory. Any other name is
 * looked for in this assembly's folder. Hook records both folders and subscribes, Unhook
 * unsubscribes, and s_installed makes repeated calls to either one do nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Runtime.Loader;
using Localization;

namespace ContourExport;

/// <summary>
/// Resolves dependent assemblies inside the Revit add-in: for names with the shared prefix it
/// prefers an already-loaded assembly and otherwise probes the host's base folder; other
/// names are probed in this file's folder.
/// </summary>
internal static class AssemblyResolver
{
    private static string? s_pluginDirectory;
    private static string? s_runtimeDirectory;
    private static bool s_installed;

    public static void Hook()
    {
        if (s_installed)
        {
            return;
        }
        s_pluginDirectory = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
        s_runtimeDirectory = AppDomain.CurrentDomain.BaseDirectory;
        AppDomain.CurrentDomain.AssemblyResolve += OnResolve;
        s_installed = true;
    }

    public static void Unhook()
    {
        if (!s_installed)
        {
            return;
        }
        AppDomain.CurrentDomain.AssemblyResolve -= OnResolve;
        s_installed = false;
    }

    private static Assembly? OnResolve(object? sender, ResolveEventArgs args)
    {
        // Only the simple name is compared, so the version, culture and key in the request are
        // ignored.
        string name = new AssemblyName(args.Name).Name!;
        if (name.EndsWith(StringTable.GetString8(), StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        bool isTopoMap = name.StartsWith(StringTable.GetString9(), StringComparison.OrdinalIgnoreCase);
        if (isTopoMap)
        {
            // Returning the copy already loaded keeps LoadFrom from bringing in a second copy
            // whose types would not match the first.
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(loaded.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return loaded;
                }
            }
        }

        string? folder = isTopoMap ? s_runtimeDirectory : s_pluginDirectory;
        if (string.IsNullOrEmpty(folder))
        {
            return null;
        }

        string candidate = Path.Combine(folder, name + StringTable.GetString10());
        // Returning null lets the load fail or lets other handlers answer.
        return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
    }
}
