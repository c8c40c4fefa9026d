// Stand-in for Revit's UI API (Autodesk.Revit.UI): the command interface, the documents that a command is handed, and the task dialog.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Close = 8 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication { }

    public class ElementSet : IEnumerable
    {
        readonly List<Element> items = new List<Element>();
        /// <summary>
        /// Duplicates are added again here and nothing is returned, while Revit's Insert returns
        /// false for an element already in the set.
        /// </summary>
        public void Insert(Element e) => items.Add(e);
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }
        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    /// <summary>The host's message box: the stand-in writes it to standard output.</summary>
    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine("[TaskDialog] " + title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        readonly List<ElementId> ids = new List<ElementId>();
        public ICollection<ElementId> GetElementIds() => new List<ElementId>(ids);
        public void SetElementIds(ICollection<ElementId> elementIds) { ids.Clear(); ids.AddRange(elementIds); }
    }
}
