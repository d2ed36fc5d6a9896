/*
 * Converts the geometry of an R12 DXF file into shapes on a MyCAD canvas. The constructor opens a
 * DXFRead and keeps the canvas only when the file passes the R12 check, so each reading method
 * returns early for a rejected file. ReadDXF rewinds the reader and dispatches on each section.
 * ReadHeader has to run before ReadEntities, because it sets the scale and offset that later
 * coordinates use. Each entity reader pulls group values from the shared reader and passes each
 * point through mm2pixel and then ModeChange. ReadEntities then numbers each resulting shape and
 * adds it to the canvas on the current layer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Summary description for DXF2DImport.
	/// </summary>
	public class DXF2DImport
	{

		#region
		/// <summary>
		/// Canvas that receives imported shapes; it stays null when the file is rejected, and the
		/// reading methods and Dispose test for that.
		/// </summary>
		MyCAD FCAD=null;
		private string[] _BlockList;
		private Font _DefaultFont;
		/// <summary>
		/// An all-zero region, the constructor's default, makes ReadHeader fit the drawing extents
		/// to the whole canvas instead.
		/// </summary>
		private Rect _DestRegion;
		private DXFRead _DXFRead;
		/// <summary>
		/// Drawing extents taken from the header, with ±1000 defaults when the header gives none.
		/// </summary>
		private MyRect2D _Extension;
		private bool _HasExtension;
		private string[] _LayerList;
		private bool _ReadFailed = false;
		private bool _SetLayers;
		private float _ScaleX;
		private float _ScaleY;
		/// <summary>
		/// Set when the file is not R12 or when an entity yields no shape; ReadDXF clears it at the
		/// start of each read.
		/// </summary>
		bool FUnableToReadAll=false;
		string FFileName="";
		private float _OffsetX=0;
		private float _OffsetY=0;
		#endregion

		#region "properties"
		[Browsable(false)]
		public string[] BlockList
		{
			get
			{
				return _BlockList;
			}
		}
		public Font DefaultFont
		{
			get
			{
				return _DefaultFont;
			}
			set
			{
				_DefaultFont=value;
			}
		}
		public Rect DestRegion
		{
			get
			{
				return _DestRegion;
			}
			set
			{
				_DestRegion=value;
			}
		}
		[Browsable(false)]
		public DXFRead DXFRead
		{
			get
			{
				return _DXFRead;
			}
			set
			{
				_DXFRead=value;
			}
		}
		[Browsable(false)]
		public MyRect2D Extension
		{
			get
			{
				return _Extension;
			}
		}
		[Browsable(false)]
		public bool HasExtension
		{
			get
			{
				return _HasExtension;
			}
			set
			{
				_HasExtension=value;
			}
		}
		[Browsable(false)]
		public string[] LayerList
		{
			get
			{
				return _LayerList;
			}
		}
		[DefaultValue(0)]
		public float OffsetX
		{
			get
			{
				return _OffsetX;
			}
			set
			{
				_OffsetX=value;
			}
		}
		[DefaultValue(0)]
		public float OffsetY
		{
			get
			{
				return _OffsetY;
			}
			set
			{
				_OffsetY=value;
			}
		}
		[DefaultValue(false),Description("This property judge the reading file read successfully or not.")]
		public bool ReadFailed
		{
			get
			{
				return _ReadFailed;
			}
			set
			{
				_ReadFailed=value;
			}
		}
		[Browsable(false),DefaultValue(false)]
		public bool SetLayers
		{
			get
			{
				return _SetLayers;
			}
			set
			{
				_SetLayers=value;
			}
		}
		[DefaultValue(1)]
		public float ScaleX
		{
			get
			{
				return _ScaleX;
			}
			set
			{
				_ScaleX=value;
			}
		}
		[DefaultValue(1)]
		public float ScaleY
		{
			get
			{
				return _ScaleY;
			}
			set
			{
				_ScaleY=value;
			}
		}
        #endregion
        /// <summary>
        /// Returns a new array and leaves the original untouched; shrinking drops trailing elements
        /// and growing leaves default values at the end.
        /// </summary>
        public static System.Array Redim(System.Array origArray, long desiredSize)
        {
            System.Type elementType = origArray.GetType().GetElementType();      // Retrieve original array's element type
            System.Array newArray = System.Array.CreateInstance(elementType, desiredSize);       // Create new array with same element type
            System.Array.Copy(origArray, 0, newArray, 0, System.Math.Min(origArray.Length, desiredSize));  // Copies from origArray to newArray; number of elements copied is equal to lesser of the two array lengths.
            return newArray;                                             // Return new array.
        }
		public DXF2DImport()
		{
		}
		/// <summary>
		/// DXFRead's constructor rethrows any read error after closing its stream, so a missing
		/// file or a non-numeric code line surfaces here as an exception.
		/// </summary>
		public DXF2DImport(string fileName, MyCAD myCAD)
		{
			DXFRead=new DXFRead(fileName);
			FFileName=fileName;
			if ( !DXFRead.IsR12DXF )
			{
				_ReadFailed=true;
				FUnableToReadAll=true;
			}
			else
			{
				FCAD=myCAD;
				_BlockList=new string[0];
				_LayerList=new string[0];
				_SetLayers=true;
				_ScaleX=1;
				_ScaleY=1;
				_OffsetX =0;
				_OffsetY=0;
				// Keeping the destination all zero selects the fit-to-canvas branch of ReadHeader.
				_DestRegion.Left=0;
				_DestRegion.Top=0;
				_DestRegion.Right=0;
				_DestRegion.Bottom=0;
				_HasExtension=false;
				_ReadFailed=false;
				FUnableToReadAll=false;
				// Size 8 in the canvas font's family.
				DefaultFont=new Font(myCAD.Font.FontFamily,8);
			}
		}
		/// <summary>
		/// The reader is closed first; for a rejected file the font was never created, so the null
		/// check stops before disposing it.
		/// </summary>
		public virtual void Dispose()
		{
			DXFRead.Dispose();
			if (FCAD==null)
				return;
			_LayerList=(string[])Redim(_LayerList,0);
			_BlockList=(string[])Redim(_BlockList,0);
			_DefaultFont.Dispose();

		}

		private void ReadBlocks()
		{
		}
		private void ReadClasses()
		{
		}
		private void ReadEntities()
		{
			if (FCAD==null)
				return;
			MyShape tempShape;

			// A null value means the reader ran out of file; each pass consumes a whole entry.
			while ((DXFRead.GroupValue!=null) && (Convert.ToString(DXFRead.GroupValue)!="ENDSEC"))
			{
				// An unsupported entity type comes back null and is skipped after marking the
				// import incomplete.
				tempShape=ReadEntity(false);
				if (tempShape!=null)
				{
					tempShape.ParentShapeNo=-1;
					// ShapeNo takes the shape count as it stands before AddShape runs.
					tempShape.ShapeNo=FCAD.GetShapesCount();
					tempShape.ShapeId=FCAD.NextShapeId;
					tempShape.LayerId=FCAD.CurrentLayerId;
					tempShape.Name="Shape"+tempShape.ShapeId.ToString();
					tempShape.CenterPoint=tempShape.ComputeCenterPoint();
					// The label point sits at the centre's X and 10 units past the Y of
					// GetRightBottom.
					tempShape.TextOutPoint.X=tempShape.CenterPoint.X;
					tempShape.TextOutPoint.Y=tempShape.GetRightBottom().Y+10;
					FCAD.AddShape(tempShape,false,false);
				}
				else
				{
					FUnableToReadAll=true;
				}
			}
		}

		private MyShape ReadEntity(bool ignoreBlock)
		{
			MyShape tempShape=null;
			// Indexed by group code: ReadAnEntry stores codes below 256 at their own index and
			// codes from 1000 up at the code minus 744.
			object[] Entry=new object[512];
			
				if (Convert.ToString(DXFRead.GroupValue)=="LWPOLYLINE")  //多段线的顶点在它自己的组里，由ReadLWPolyline2D读取
					Entry[0]=DXFRead.GroupValue;
				else
					DXFRead.ReadAnEntry(0,ref Entry);
				// Group 8 carries the layer name. For LWPOLYLINE, Entry[8] is unset at this point,
				// and the layer is applied later when ReadLWPolyline2D meets group 8.
				FCAD.CurrentLayerId=FCAD.GetLayerIdByName(Convert.ToString(Entry[8]));

			// SOLID, DIMENSION, ELLIPSE and INSERT are recognised but build nothing, so they
			// return null like unknown types.
			if (Convert.ToString(Entry[0])=="LINE")
			{
				tempShape=ReadLine2D(Entry);
			}
			else if (Convert.ToString(Entry[0])=="ARC")
			{
				tempShape=ReadArc2D(Entry);
			}
			else if (Convert.ToString(Entry[0])=="SOLID")
			{
			}
			else if (Convert.ToString(Entry[0])=="DIMENSION")
			{
			}
			else if (Convert.ToString(Entry[0])=="CIRCLE")
			{
				tempShape=ReadCircle2D(Entry);
			}
			else if (Convert.ToString(Entry[0])=="ELLIPSE")
			{
			}
			else if (Convert.ToString(Entry[0])=="LWPOLYLINE")
			{
				tempShape=ReadLWPolyline2D(Entry);
			}
			else if (Convert.ToString(Entry[0])=="POLYLINE")
			{
				tempShape=ReadPolyline2D(Entry);
			}
			else if (Convert.ToString(Entry[0])=="TEXT")
			{
 				tempShape=ReadText2D(Entry);
			}
			else if (!ignoreBlock)
			{
				if (Convert.ToString(Entry[0])=="INSERT")
				{
				}
			}
			return tempShape;
		}
		/// <summary>
		/// Header variables are collected one at a time; each starts at group 9 and carries its X
		/// in group 10 and its Y in group 20.
		/// </summary>
		private void ReadHeader()
		{
			_HasExtension=false;
			// These defaults stand when neither $EXTMIN nor $EXTMAX is present, but scale and
			// offset are then left as they were.
			_Extension.Right=1000;
			_Extension.Top=1000;
			_Extension.W1=1;
			_Extension.Left=-1000;
			_Extension.Bottom=-1000;
			_Extension.W2=1;
			object[] Entry=new object[512];
			// ReadAnEntry returns 9 after each variable and 0 once it sits on the code 0 that ends
			// the section, so the last variable is stored before the loop stops.
			while (_DXFRead.ReadAnEntry(9,ref Entry)!=0)
			{
				if (Convert.ToString(Entry[9])=="$EXTMAX")
				{
					_Extension.Right=Convert.ToSingle(Entry[10]);
					_Extension.Top=Convert.ToSingle(Entry[20]);
					_HasExtension=true;
				}
				else if (Convert.ToString(Entry[9])=="$EXTMIN")
				{
					_Extension.Left=Convert.ToSingle(Entry[10]);
					_Extension.Bottom=Convert.ToSingle(Entry[20]);
					_HasExtension=true;
				}
			}
			if (_HasExtension)
			{
				// Example: extents with X from -1000 to 1000 and a canvas 800 wide give ScaleX 0.4
				// and OffsetX 1000, so X -1000 maps to 0 and X 1000 maps to 800. A zero-width
				// extent makes the float division yield infinity rather than throw.
				if ( _DestRegion.Left==0 && _DestRegion.Top==0 && _DestRegion.Right==0 && _DestRegion.Bottom==0 )
				{
					_ScaleX=FCAD.Width/(_Extension.Right-_Extension.Left);
					_ScaleY=FCAD.Height/(_Extension.Top-_Extension.Bottom);
					_OffsetX=_Extension.Left*-1;
					_OffsetY=_Extension.Bottom*-1;
				}
                else
				{
					// Both ratios divide destination size by extent size; mm2pixel adds the
					// offsets to coordinates before this ratio is applied.
					_ScaleX=(_DestRegion.Right-_DestRegion.Left)/(_Extension.Right-_Extension.Left);
					_ScaleY=(_DestRegion.Bottom-_DestRegion.Top)/(_Extension.Bottom-_Extension.Top);

					_OffsetX=_Extension.Left*-1+_DestRegion.Left;
					_OffsetY=_Extension.Top*-1+_DestRegion.Top;
				}
			}
		}

		private void ReadTables()
		{
		}

		/// <summary>
		/// The start point comes from groups 10 and 20 and the end from 11 and 21; a missing group
		/// reads as 0, because Convert.ToSingle turns null into 0.
		/// </summary>
		private MyLine ReadLine2D(object[] Entry)
		{
			MyLine tempLine=null;
			PointF StartPt=new PointF(0,0);
			PointF EndPt=new PointF(0,0);
			StartPt=new PointF(Convert.ToSingle(Entry[10]),Convert.ToSingle(Entry[20]));
			EndPt=new PointF(Convert.ToSingle(Entry[11]),Convert.ToSingle(Entry[21]));

			tempLine=new MyLine(FCAD);
			tempLine.AddPoint(ModeChange(mm2pixel(StartPt),FCAD.Height));
			tempLine.AddPoint(ModeChange(mm2pixel(EndPt),FCAD.Height));
			return tempLine;
		}
		/// <summary>
		/// Builds a fixed box, 100 by 50 drawing units, with its first corner at the insertion
		/// point (groups 10 and 20). It goes right, up, then left in DXF coordinates and keeps the
		/// text from group 1 in Info.
		/// </summary>
		private MyShape ReadText2D(object[] Entry)
		{
			MyShape tempShape=null;
			tempShape=new MyText(FCAD);
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF( Convert.ToSingle(Entry[10]),
				Convert.ToSingle( Entry[20])  ) ),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF( Convert.ToSingle(Entry[10]) + 100,
				Convert.ToSingle( Entry[20])  ) ),FCAD.Height));
			
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF( Convert.ToSingle(Entry[10]) + 100,
				Convert.ToSingle( Entry[20]) + 50  ) ),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF( Convert.ToSingle(Entry[10]) ,
				Convert.ToSingle( Entry[20]) + 50 ) ),FCAD.Height));
			tempShape.Info =Convert.ToString(Entry[1]);
			return tempShape;
		}
		private MyShape ReadPolyline2D(object[] Entry)
		{
			//读取未闭合多边形（polyline），将其转成多线段（PolyLine）或多边形（Polygon）
			MyShape tempShape=null;
			bool isPolygon=false;
			bool hasMoreVertices=false;  //是否有更多的点
			object[] Vertices=new object[512];

			// Group 70 holds the flags. Example: 1 gives a closed MyPolygon, 2 or 4 give an open
			// MyPolyLine through the first branch, and 0 or any other value, such as 3, gives an
			// open MyPolyLine through the second branch.
			if (Entry[70]!=null)
			{
				if (Convert.ToUInt16(Entry[70])==1)  //如果只有一个，表示是闭合的多边形
					isPolygon=true;
				if (
					(Convert.ToUInt16(Entry[70])==1)
					|| (Convert.ToUInt16(Entry[70])==2) 
					|| (Convert.ToUInt16(Entry[70])==4))
					hasMoreVertices=true;

			}
			if (hasMoreVertices)
			{
				if (isPolygon)
					tempShape=new MyPolygon(FCAD);
				else
					tempShape=new MyPolyLine(FCAD);
				// Each VERTEX entry is read whole. The first entry that is not a VERTEX, such as
				// SEQEND, is consumed too, leaving the reader on the code 0 of the following
				// entity. Vertices is not cleared between reads, so a vertex missing group 10 or
				// 20 keeps the previous value.
				_DXFRead.ReadAnEntry(0,ref Vertices);  //第一个输入顶点
				while (Convert.ToString(Vertices[0])=="VERTEX")
				{
					tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Vertices[10]),Convert.ToSingle(Vertices[20]))),FCAD.Height));
					_DXFRead.ReadAnEntry(0,ref Vertices);
				}

				// Repeating the first point closes the outline.
				if (isPolygon)
					tempShape.AddPoint(tempShape.GetPoint(0));
			}
			else   //将没有更多点的多边形处理为多线段
			{
				tempShape=new MyPolyLine(FCAD);
				_DXFRead.ReadAnEntry(0,ref Vertices);  //第一个输入顶点
				while (Convert.ToString(Vertices[0])=="VERTEX")
				{
					tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Vertices[10]),Convert.ToSingle(Vertices[20]))),FCAD.Height));
					_DXFRead.ReadAnEntry(0,ref Vertices);
				}

			}
			return tempShape;

		}

		private MyShape ReadArc2D(object[] Entry)
		{
			MyShape tempShape=null;
			PointF StartPt=new PointF(0,0);
			PointF MidPt=new PointF(0,0);
			PointF EndPt=new PointF(0,0);
			// Groups 50 and 51 hold the start and end angles in degrees, converted here to
			// radians.
			float StartAngle=Convert.ToSingle((Convert.ToSingle(Entry[50]) * Math.PI / 180));
			float EndAngle=Convert.ToSingle((Convert.ToSingle(Entry[51]) * Math.PI / 180));
			float MidAngle=(StartAngle + EndAngle) / 2;
			// When the arc crosses 0°, the plain average falls outside it. Example: start 350° and
			// end 10° average to 180°, and adding 180° moves the midpoint to 0°, inside the arc.
			if (EndAngle<StartAngle)
				MidAngle+=Convert.ToSingle(Math.PI);
			float Radius=Convert.ToSingle(Entry[40]);
			PointF Center=new PointF(Convert.ToSingle(Entry[10]) , Convert.ToSingle(Entry[20]));
			StartPt.X=Convert.ToSingle(Center.X + Radius *Math.Cos(StartAngle));
			StartPt.Y=Convert.ToSingle(Center.Y + Radius * Math.Sin(StartAngle));
			MidPt.X=Convert.ToSingle(Center.X + Radius *Math.Cos(MidAngle));
			MidPt.Y=Convert.ToSingle(Center.Y + Radius * Math.Sin(MidAngle));
			EndPt.X=Convert.ToSingle(Center.X + Radius *Math.Cos(EndAngle));
			EndPt.Y=Convert.ToSingle(Center.Y + Radius * Math.Sin(EndAngle));
			tempShape=new MyElliArc(FCAD);
			// Points are added in end, middle, start order, each scaled and flipped like the other
			// coordinates.
			tempShape.AddPoint(ModeChange(mm2pixel(EndPt),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(MidPt),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(StartPt),FCAD.Height));
			return tempShape;
		}

		private MyShape ReadCircle2D(object[] Entry)
		{
			MyShape tempShape=null;

            tempShape = new MyEllipse(FCAD);

			// These are the corners of the square that bounds the circle, built from the centre
			// (groups 10 and 20) and the radius (group 40). They go lower-left, lower-right,
			// upper-right, upper-left in DXF coordinates.
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Entry[10])-Convert.ToSingle(Entry[40]),Convert.ToSingle(Entry[20])-Convert.ToSingle(Entry[40]))),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Entry[10])+Convert.ToSingle(Entry[40]),Convert.ToSingle(Entry[20])-Convert.ToSingle(Entry[40]))),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Entry[10])+Convert.ToSingle(Entry[40]),Convert.ToSingle(Entry[20])+Convert.ToSingle(Entry[40]))),FCAD.Height));
			tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Entry[10])-Convert.ToSingle(Entry[40]),Convert.ToSingle(Entry[20])+Convert.ToSingle(Entry[40]))),FCAD.Height));
			return tempShape;

		}

        private MyShape ReadLWPolyline2D(object[] Entry)
		{
			MyShape tempShape=null;
			
			object[] Vertices=new object[512];

			tempShape=new MyPolyLine(FCAD);
			// The loop first moves past the current LWPOLYLINE group and stops at the next code 0
			// or at end of file. Each group 20 pairs with the most recent group 10 to add one
			// vertex, so X must come before Y.
			while (_DXFRead.ConsumeGroup() && (_DXFRead.GroupCode!=0))  //读取多段线自己的组：图层和各顶点的坐标对
			{
				if (_DXFRead.GroupCode==8)
					FCAD.CurrentLayerId=FCAD.GetLayerIdByName(Convert.ToString(_DXFRead.GroupValue));
				else if (_DXFRead.GroupCode==10)
					Vertices[10]=_DXFRead.GroupValue;
				else if (_DXFRead.GroupCode==20)
					tempShape.AddPoint(ModeChange(mm2pixel(new PointF(Convert.ToSingle(Vertices[10]),Convert.ToSingle(_DXFRead.GroupValue))),FCAD.Height));
			}
			return tempShape;
		}

		/// <summary>
		/// The offset is added before scaling; example: X -500 with OffsetX 1000 and ScaleX 0.4
		/// gives 200.
		/// </summary>
		private PointF mm2pixel(PointF myPoint)
		{
			PointF pixelPoint=new PointF(0,0);
			pixelPoint.X=(myPoint.X+_OffsetX)*_ScaleX;
			pixelPoint.Y=(myPoint.Y+_OffsetY)*_ScaleY;
			return pixelPoint;
		}

		/// <summary>
		/// Flips Y against the canvas height so that upward DXF Y runs down the screen; example:
		/// with height 600, Y 0 becomes 600 and Y 600 becomes 0.
		/// </summary>
		private PointF ModeChange(PointF myPoint,int height)
		{
			PointF flippedPoint=myPoint;
			flippedPoint.Y=height-myPoint.Y;
			return flippedPoint;
		}
		/// <summary>
		/// Rewind reopens the file at the first section. NextSection reports Unknow at end of file
		/// and for any section name outside the five recognised ones, and either case ends the
		/// loop, so sections after an unrecognised one are not read.
		/// </summary>
		public void ReadDXF()
		{
			if (FCAD==null)
				return;
			FUnableToReadAll=false;
			DXFRead.Rewind(FFileName);
			while (!(DXFRead.CurrentSection==MySections.Unknow))
			{
				switch ( DXFRead.CurrentSection)
				{
					case MySections.Header:
						ReadHeader();
						break;
					case MySections.Tables:
						ReadTables();
						break;
					case MySections.Blocks:
						// Blocks are skipped; NextSection moves past them.
						break;
					case MySections.Entities:
						ReadEntities();
						break;
					case MySections.Classes:
						ReadClasses();
						break;
				}
				DXFRead.NextSection();
			}
		}
	}
}
