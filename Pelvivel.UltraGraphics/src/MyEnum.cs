/*
 * Declares the shared enumerations and plain structs used across the graphics code: measurement
 * units, arrow ends, drawing modes, link-line behaviour, grid and tick styles, text alignment,
 * background image layout, page size and orientation, arc styles and DXF section kinds. Most enum
 * members carry explicit integer values, so casting a stored number back always gives the same
 * member.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Management;

namespace Pelvivel.UltraGraphics
{
	#region "自定义枚举"
	//定义公制单位为以下几种类型
	public enum MyUnitType 
	{
		/// <summary>
		/// Being 0, Pixel is the default value of an uninitialised MyUnitType.
		/// </summary>
		Pixel = 0,//单位为像素
		Millimeter = 1,
		Centimeter = 2,
		Decimeter = 3,
		Meter = 4,
		Inch = 5
	}

	//线段箭头样式枚举
	public enum MyArrowStyle 
	{
		None = 0,
		Left = 1, 
		Right = 2,
		Double=3
	}


	//定义线段类型
	public enum MyDrawType 
	{
		/// <summary>
		/// Close is 0, so a default MyDrawType is Close.
		/// </summary>
		Close = 0,
		Selecting = 1,
		RotateSelecting = 2,
		Line = 3,
		FreeLine = 4,
		WaveLine = 5,
		RuleLine = 6,
		LinkLine = 7,
		PolyLine = 8,
		Polygon = 9,
		PolylinePolygonPointRemoving = 10,
		PolylinePolygonPointAdding = 11,
		Rectangle = 12,
		RoundRectangle = 13,
		Image = 14,
		Ellipse = 15,
		Text = 16,
		LinkPoint = 17, 
		LineLinkLine=18, 
		PolyBezier=19,
		ElliArc=20
	}
	
	//定义扫描模式的类型
	public enum MyXYMode 
	{
		Mode0 = 0,
		Mode1 = 1,
		Mode2 = 2,
		Mode3=3
	}

	//定义拖动类型
	public enum MyDragMode 
	{
		Horizontal = 0,
		Vertical = 1,
		Both = 2
	}

	//移动连接线的终点是始点
	public enum MyLinklineEndPoint 
	{
		Start = 0,
		End = 1
	}

	//上下垂直和左右垂直是以始点和终点来定义的，不是以其单位来定义的
	public enum MyLinklineStyle 
	{
		Free = 0,
		Horizontal = 1,
		Vertical = 2
	}

	//画连接线的风格
	public enum MyLinklineDrawStyle 
	{
		HorizontalVertical = 0,
		Free = 1
	}

	//定义栅格线的类型为主栅格线和子栅格线两种
	public enum MyGridType 
	{
		/// <summary>
		/// Pixel, not None, is the default here, since None is 2.
		/// </summary>
		Pixel = 0,		//像素级
		Line = 1,		//线级
		None = 2 //无
	}

	//定义刻度线类型为直线型，无型
	public enum MyTickStyle 
	{
		Line = 0,
		None = 1
	}

	//定义字体对齐方式
	public enum MyAlignment 
	{
		Left = 0,
		Right = 1,
		Center = 2
	}

	//定义垂直字体对齐方式
	public enum MyVAlignment 
	{
		Top = 0,
		Middle = 1,
		Bottom = 2
	}

	//图片的三种显示模式
	public enum MyBackgroundBitmapMode 
	{
		Tiled = 0,	//可进行多次平铺
		Stretch = 1,//只是将图片进行伸展
		Center = 2,	//将图片放在视窗的正中央
		LeftTop = 3,
	}

	//合并块或导入块
	public enum MyBlockMode 
	{
		Merge = 0,
		Import = 1
	}

	//页面风格
	public enum MyPageStyle 
	{
		A0 = 0,
		A1 = 1,
		A2 = 2,
		A3 = 3,
		A4 = 4,
		A5 = 5,
		B3 = 6,
		B4 = 7,
		B5 = 8,
		Custom = 9
	}

	//页面方向
	public enum MyPageOrientation 
	{
		Portrait = 0,
		Landscape = 1
	}

	//定义圆弧画法样式
	public enum MyArcMode 
	{
		Circle = 0,
		Ellipse = 1
	}
	
	//定义扇形的3种画法
	public enum MyArcStyle 
	{
		Arc = 0,
		Chord = 1,
		Sector = 2
	}

	//定义直角矩形的结构
	public struct Rect 
	{
		/// <summary>
		/// Holds edges, not a size: width is Right minus Left, e.g. Left 10 and Right 30 give 20.
		/// </summary>
		public  int Left;
		public  int Top;
		public  int Right;
		public  int Bottom;
	}
	//定义直角矩形的结构
	public struct RectF
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;
	}

	//定义旋转矩形的结构
	public struct MyRect2D 
	{
		public float Bottom;
		public float Left;
		public float Right;
		public float Top;
		public float W1;
		public float W2;
	}

	//确定dxf块的类型
	public enum MySections
	{
		/// <summary>
		/// Without explicit values these number from 0 in order, so Unknow is 4 and Classes is 5.
		/// </summary>
		Header,
		Tables, 
		Blocks, 
		Entities, 
		Unknow, 
		Classes
	};

	#endregion
}
