using System.Management;
using System.Windows.Forms;
using Microsoft.Win32; 

namespace Pelvivel.UltraGraphics
{	
	#region  "事件委阮"
	//简单事件包含状态改变事件和改变相关属性事件
	/// <summary>
	/// Every handler takes the sender first and its own event-args type second.
	/// </summary>


	//增加或删除节点事件

	//复合名称和图层发生变化时发生的事件

	//绘图类型将发生改变
	public delegate void DrawTypeToSelectingEventHandler(object sender);

	#endregion
}
