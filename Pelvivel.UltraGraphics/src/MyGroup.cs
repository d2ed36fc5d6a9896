using System.Windows.Forms;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Container shape. It keeps the rectangle geometry, handles and hit-testing but paints no
	/// outline.
	/// </summary>
	public class MyGroup : MyRectangle 
	{
		#region -[Constructor]

		public MyGroup(MyCAD AOwner) : base(AOwner)
		{
		}//public MyGroup(MyCAD AOwner) : base(AOwner) end

		#endregion

		#region -[Public Method]

		public override void Dispose()
		{
			base.Dispose();
		}//public override void Dispose() end

		public override void Draw(Graphics grp)
		{
			//컨테이너 역할이므로 화면에 그리지 않음.
			DrawInfo(grp);
		}//public override void Draw(Graphics grp) end
		#endregion
	}
}
