// Part of the Revit API stand-in for running the add-in on this machine (not the real API).
namespace Autodesk.Revit.UI.Events;

public class IdlingEventArgs : EventArgs;
