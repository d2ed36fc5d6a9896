using System.Management;
using System.Windows.Forms;
using Microsoft.Win32; 

namespace Pelvivel.UltraGraphics
{	
	#region  "事件委阮"
	//简单事件包含状态改变事件和改变相关属性事件
	public delegate void ShapeSelectedEventHandler(object sender, ShapeSelectedEventArgs e);
	/// <summary>
	/// Every handler takes the sender first and its own event-args type second.
	/// </summary>
	public delegate void ShapeAddedEventHandler(object sender, ShapeAddedEventArgs e);
	public delegate void ShapeDeletedEventHandler(object sender, ShapeDeletedEventArgs e);

	public delegate void ChildShapeSelectedEventHandler(object sender, ChildShapeSelectedEventArgs e);
	public delegate void ShapeCodeDragResizeEventHandler(object sender, ShapeCodeDragResizeEventArgs e);
	public delegate void ShapeCodeRotateEventHandler(object sender, ShapeCodeRotateEventArgs e);
	public delegate void ShapeMouseDragResizeRotateEventHandler (object sender, ShapeMouseDragResizeRotateEventArgs e);

	//增加或删除节点事件
	public delegate void NodeAddDeleteEventHandler   (object sender, NodeAddDeleteEventArgs e);

	//复合名称和图层发生变化时发生的事件
	public delegate void EnterLeaveShapeEventHandler (object sender, EnterLeaveShapeEventArgs e);
	public delegate void LayerOperationEventHandler  (object sender, LayerOperationEventArgs e);

	//绘图类型将发生改变
	public delegate void DrawTypeToSelectingEventHandler(object sender);

	#endregion
}
