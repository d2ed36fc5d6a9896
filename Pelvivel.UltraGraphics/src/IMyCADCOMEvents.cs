/*
 * Declares the dispatch-only COM event interface that hosts implement to receive click, draw-type,
 * shape-added and shape-selected notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvivel.UltraGraphics
{
    /// <summary>
    /// The GUID and DispIds make up the COM contract, so changing them breaks clients already bound
    /// to it.
    /// </summary>
    [Guid("BD466A40-D1F5-4d6c-9E40-629A3F88D64D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true)]
    public interface IMyCADCOMEvents
    {
        [DispId(1610717593)]
        void Click(object sender, EventArgs e);

        [DispId(1610743808)]
        void DrawTypeToSelecting(object sender);

        [DispId(1610743809)]
        void ShapeAdded(object sender, ShapeAddedEventArgs e);

        [DispId(1610743810)]
        void ShapeSelected(object sender, ShapeSelectedEventArgs e);
    }
}
