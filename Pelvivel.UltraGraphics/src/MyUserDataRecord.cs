/*
 * Holds one string key and its string value for MyUserData.
 */
using System.Management;
using System.Windows.Forms;
namespace Pelvivel.UltraGraphics
{
		#region "定义用户自定义数据记录的类型"
		public struct MyUserDataRecord
		{
			public string Key;
			public string Value;	
		}
		#endregion
}
