/*
 * Declares the delegate signatures and EventArgs classes through which the MyCAD control reports
 * layer changes, shape additions, deletions and selection, mouse-driven and code-driven drag,
 * resize and rotation, child-shape selection, pointer entry and exit, and node edits. Each args
 * class is a plain holder: its constructor fills private fields and public properties read and
 * write them, so handlers may change the values. In the code-driven move and rotate paths,
 * however, the control keeps using its own parameters after raising the event.
 */
using System;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
	//委派的定義*************************************************************	
    /// <summary>
    /// 綁定圖層新增修改Event
    /// </summary>
    public delegate void LayerOperationEventHandler(Object sender, LayerOperationEventArgs e);

	/// <summary>
	/// 綁定刪除圖形時Event
	/// </summary>
    public delegate void ShapeDeletedEventHandler(Object sender, ShapeDeletedEventArgs e);

	/// <summary>
	/// 綁定新增圖形Event
	/// </summary>
    public delegate void ShapeAddedEventHandler(Object sender, ShapeAddedEventArgs e);

	/// <summary>
	/// 綁定選中圖形Event
	/// </summary>
	public delegate void ShapeSelectedEventHandler(object sender, ShapeSelectedEventArgs e);

    /// <summary>
    /// 綁定滑鼠拖曳縮放旋轉圖形時觸發Event
    /// </summary>
    public delegate void ShapeMouseDragResizeRotateEventHandler(object sender, ShapeMouseDragResizeRotateEventArgs e);

    /// <summary>
    /// 綁定拖曳的程式碼Event
    /// </summary>
    public delegate void ShapeCodeDragResizeEventHandler(object sender, ShapeCodeDragResizeEventArgs e);

    /// <summary>
    /// 綁定旋轉的程式碼Event
    /// </summary>
    public delegate void ShapeCodeRotateEventHandler(object sender, ShapeCodeRotateEventArgs e);

    /// <summary>
    /// 綁定被選上的組裡的圖形Event
    /// </summary>
    public delegate void ChildShapeSelectedEventHandler(object sender, ChildShapeSelectedEventArgs e);

    /// <summary>
    /// 綁定滑鼠進入及離開外框觸發Event
    /// </summary>
    public delegate void EnterLeaveShapeEventHandler(object sender, EnterLeaveShapeEventArgs e);

    /// <summary>
    /// 綁定新增或刪除節點觸發Event
    /// </summary>
    public delegate void NodeAddDeleteEventHandler(object sender, NodeAddDeleteEventArgs e);

	//事件参数类的定义********************************************************

    /// <summary>
    /// 傳遞給圖層Event的參數結構
    /// </summary>
    public class LayerOperationEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor, the only one, replaces these initial values, so they are never seen by
        /// a handler.
        /// </summary>
        private int _LayerId = 0;
        private String _LayerName = "Layer0";
        private bool _LayerVisible = true;
        /// <summary>
        /// All three properties are settable, so a handler can change them; whether the raiser
        /// reads them back depends on the code raising the event.
        /// </summary>
        public int LayerId { get { return _LayerId; } set { _LayerId = value; } }
        public string LayerName { get { return _LayerName; } set { _LayerName = value; } }
        public bool LayerVisible { get { return _LayerVisible; } set { _LayerVisible = value; } }
        public LayerOperationEventArgs(int layerId, string layerName, bool layerVisible)
        {
            _LayerId = layerId;
            _LayerName = layerName;
            _LayerVisible = layerVisible;
        }

    }

	/// <summary>
	/// 傳遞給ShapeDeleted事件的參數結構
	/// </summary>
	public class ShapeDeletedEventArgs : EventArgs
	{
        /// <summary>
        /// Holds the shape after the delete has been carried out.
        /// </summary>
        private MyShape _DeletedShape = null;

        /// <summary>
        /// 传入已经被删除的操作过后的形状
        /// </summary>
        public  MyShape DeletedShape
        {
            get { return _DeletedShape; }
            set { _DeletedShape = value; }
        }

        /// <summary>
        /// ShapeDeletedEventArgs构造函数
        /// </summary>
        /// <param name="deletedShape">已经被删除的操作过后的形状</param>
        public ShapeDeletedEventArgs(MyShape deletedShape)
        {
            _DeletedShape = deletedShape;
        }
	}

	/// <summary>
	/// 傳遞給ShapeAdded事件的參數結構
	/// </summary>
    public class ShapeAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The shape that was added, paired with the total number of shapes after the addition.
        /// </summary>
        private MyShape _WorkingShape = null;
        private int _ShapesCount = 0;

        /// <summary>
        /// ShapeAddedEventArgs构造函数
        /// </summary>
        /// <param name="workingShape">传入已经被新增的操作过后的MyShape添加</param>
        /// <param name="shapesCount">已经新增的操作后有多少形状</param>
        public ShapeAddedEventArgs(MyShape workingShape, int shapesCount)
        {
            _WorkingShape = workingShape;
            _ShapesCount = shapesCount;
        }

        /// <summary>
        /// 传入已经被新增的操作过后的MyShape添加
        /// </summary>
        public MyShape WorkingShape { get { return _WorkingShape; } set { _WorkingShape = value; } }

        /// <summary>
        /// 已经新增的操作后的形状有多少个
        /// </summary>
        public int ShapesCount { get { return _ShapesCount; } set { _ShapesCount = value; } }
    }

	/// <summary>
	/// 傳遞給ShapeSelected事件的參數結構
	/// </summary>
    public class ShapeSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// SelectShapeByCode passes null here when nothing was selected and the first working shape
        /// otherwise.
        /// </summary>
        private MyShape _LastSelectedShape = null;
        private MyShape _SelectedShape = null;

        /// <summary>
        /// 傳遞給ShapeSelected事件的參數結構构造函数
        /// </summary>
        public ShapeSelectedEventArgs(MyShape lastSelectedShape, MyShape selectedShape)
        {
            // The event is raised before the selection changes, so SelectedShape is not yet among
            // the working shapes.
            _LastSelectedShape = lastSelectedShape;
            _SelectedShape = selectedShape;
        }

        /// <summary>
        /// 上一个被选中的形状
        /// </summary>
        public MyShape LastSelectedShape { get { return _LastSelectedShape; } set { _LastSelectedShape = value; } }

        /// <summary>
        /// 当前准备选中的形状
        /// </summary>
        public MyShape SelectedShape { get { return _SelectedShape; } set { _SelectedShape = value; } }
    }

    /// <summary>
    /// 傳遞給ShapeMouseDragResizeRotate事件的參數結構
    /// </summary>
    public class ShapeMouseDragResizeRotateEventArgs : EventArgs
    {
        /// <summary>
        /// The points are integer Point values, unlike the float offsets and angle of the
        /// code-driven events.
        /// </summary>
        private MyShape _WorkShape;
        private System.Drawing.Point _FromPoint;
        private System.Drawing.Point _ToPoint;

        /// <summary>
        /// ShapeMouseDragResizeRotateEventArgs构造函数
        /// </summary>
        public ShapeMouseDragResizeRotateEventArgs (MyShape workShape, System.Drawing.Point fromPoint, System.Drawing.Point toPoint)
        {
            _WorkShape = workShape;
            _FromPoint = fromPoint;
            _ToPoint = toPoint;
        }

        /// <summary>
        /// 或取操作的目前工作圖形物件
        /// </summary>
        public MyShape WorkShape { get { return _WorkShape; } set { _WorkShape = value; } }

        /// <summary>
        /// 操作的起始點
        /// </summary>
        public System.Drawing.Point FromPoint { get { return _FromPoint; } set { _FromPoint = value; } }

        /// <summary>
        /// 操作的結束點
        /// </summary>
        public System.Drawing.Point ToPoint { get { return _ToPoint; } set { _ToPoint = value; } }
    }

    /// <summary>
    /// 傳遞給ShapeCodeDragResize事件的參數結構
    /// </summary>
    public class ShapeCodeDragResizeEventArgs : EventArgs
    {
        private MyShape _WorkShape = null;
        /// <summary>
        /// ShapeMove raises the event with these values and then moves by its own dx and dy, so
        /// changing Dx or Dy in a handler does not alter that move.
        /// </summary>
        private Single _Dx;
        private Single _Dy;

        /// <summary>
        /// ShapeCodeDragResizeEventArgs构造函数
        /// </summary>
        /// <param name="workShape">拖曳的目標圖形物件</param>
        /// <param name="dx">圖形座標在X軸被改變的數值</param>
        /// <param name="dy">圖形座標在Y軸被改變的數值</param>
        public ShapeCodeDragResizeEventArgs(MyShape workShape, Single dx, Single dy)
        {
            this._WorkShape = workShape;
            this._Dx = dx;
            this._Dy = dy;
        }

        /// <summary>
        /// 进行拖动的工作形状
        /// </summary>
        public MyShape WorkShape { get { return _WorkShape; } set { _WorkShape = value; } }

        /// <summary>
        /// 圖形座標在X軸被改變的數值
        /// </summary>
        public Single Dx { get { return _Dx; } set { _Dx = value; } }

        /// <summary>
        /// 圖形座標在Y軸被改變的數值
        /// </summary>
        public Single Dy { get { return _Dy; } set { _Dy = value; } }
    }

    /// <summary>
    /// 傳遞給ShapeCodeRotate事件的參數結構
    /// </summary>
    public class ShapeCodeRotateEventArgs : EventArgs
    {
        private MyShape _WorkShape = null;
        /// <summary>
        /// ShapeRotate applies its own angle argument after raising the event; a new Angle set by a
        /// handler is not used there.
        /// </summary>
        private Single _Angle;

        /// <summary>
        /// 傳遞給ShapeCodeRotate事件的參數結構构造函数
        /// </summary>
        public ShapeCodeRotateEventArgs(MyShape workShape, Single angle)
        {
            this._WorkShape = workShape;
            this._Angle = angle;
        }

        /// <summary>
        /// 进行旋转的工作形状
        /// </summary>
        public MyShape WorkShape { get { return _WorkShape; } set { _WorkShape = value; } }

        /// <summary>
        /// 旋转的浮点角度值
        /// </summary>
        public Single Angle { get { return _Angle; } set { _Angle = value; } }
    }

    /// <summary>
    /// 傳遞給ChildShapeSelected事件的參數結構
    /// </summary>
    public class ChildShapeSelectedEventArgs : EventArgs
    {
        private MyShape _ChildShape = null;
        /// <summary>
        /// Starts as whatever the constructor is given and can be changed through AcceptSelect.
        /// </summary>
        private bool _AcceptSelect = false;

        /// <summary>
        /// 傳遞給ChildShapeSelected事件的參數結構构造函数
        /// </summary>
        public ChildShapeSelectedEventArgs(MyShape childShape, bool acceptSelect)
        {
            _ChildShape = childShape;
            _AcceptSelect = acceptSelect;
        }

        public MyShape ChildShape { get { return _ChildShape; } set { _ChildShape = value; } }
        public bool AcceptSelect { get { return _AcceptSelect; } set { _AcceptSelect = value; } }
    }

    /// <summary>
    /// 傳遞給EnterLeaveShape事件的參數結構
    /// </summary>
    public class EnterLeaveShapeEventArgs : EventArgs
    {
        /// <summary>
        /// The shape whose outline the pointer entered or left.
        /// </summary>
        private MyShape _WorkShape;

        /// <summary>
        /// EnterLeaveShapeEventArgs构造函数
        /// </summary>
        public EnterLeaveShapeEventArgs(MyShape workShape)
        {
            _WorkShape = workShape;
        }

        /// <summary>
        /// 進入及離開外框顯示的形狀
        /// </summary>
        public MyShape WorkShape { get { return _WorkShape; } set { _WorkShape = value; } }
    }

    /// <summary>
    /// 傳遞給NodeAddDelete事件的參數結構
    /// </summary>
    public class NodeAddDeleteEventArgs : EventArgs
    {
        private MyShape _WorkShape;
        /// <summary>
        /// The index of the node that was added or removed on WorkShape.
        /// </summary>
        private int _PointId;

        /// <summary>
        /// NodeAddDeleteEventArgs构造函数
        /// </summary>
        public NodeAddDeleteEventArgs(MyShape workShape, int pointId)
        {
            _WorkShape = workShape;
            _PointId = pointId;
        }

        /// <summary>
        /// 新增或刪除節點的形狀
        /// </summary>
        public MyShape WorkShape { get { return _WorkShape; } set { _WorkShape = value; } }

        /// <summary>
        /// 新增或刪除的節點編號
        /// </summary>
        public int PointId { get { return _PointId; } set { _PointId = value; } }
    }


}
