/*
 * Event data for a selection in the drawing: the selected object, its AcZone when one is known,
 * and whether a drawing action made the selection. The shorter constructors chain into the
 * three-argument one, with the zone defaulting to null and IsDrawingAction defaulting to true.
 */
using System;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    public class DrawingObjectSelectedEventArgs : EventArgs
    {
        public object SelectedObject { get; }
        public AcZone SelectedObjectZone { get; }
        public bool IsDrawingAction { get; }

        public DrawingObjectSelectedEventArgs(object selectedObject)
        : this(selectedObject, null, true) { }
        public DrawingObjectSelectedEventArgs(object selectedObject, bool isDrawingAction)
        : this(selectedObject, null, isDrawingAction) { }
        public DrawingObjectSelectedEventArgs(object selectedObject, AcZone selectedObjectZone)
        : this(selectedObject, selectedObjectZone, true) { }
        public DrawingObjectSelectedEventArgs(object selectedObject, AcZone selectedObjectZone, bool isDrawingAction)
        {
            SelectedObject = selectedObject;
            SelectedObjectZone = selectedObjectZone;
            IsDrawingAction = isDrawingAction;
        }
    }
}
