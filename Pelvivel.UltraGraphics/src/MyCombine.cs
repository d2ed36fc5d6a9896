/*
 * Reuses MyGroup unchanged, so drawing shows only its info text, with no outline or fill.
 */
namespace Pelvivel.UltraGraphics
{
	public class MyCombine : MyGroup 
	{
		public MyCombine(MyCAD AOwner) : base(AOwner)
		{
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
