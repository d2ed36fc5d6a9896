/*
 * Turns drive C's volume serial number into an eight-character code and shifts strings character
 * by character. Encrypt adds 17-(7-i)*i at position i and Decrypt subtracts it, so Decrypt
 * reverses Encrypt. Inputs shorter than eight characters throw.
 */
using System.Management; //用于获取系统硬件

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Encryption 的摘要说明。
	/// </summary>
	public class Encryption
	{
		public Encryption()
		{
		}
		
		public string GetDiskNo()
		{
			//获取硬盘信息
			ManagementObject myDisk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
			string myDiskNo=(string)myDisk.GetPropertyValue("VolumeSerialNumber");
			string aa="";
			for (int i=0;i<8;i++)
			{
				// Because ^ is XOR and binds more loosely than + and -, each character gains
				// 17-(7-i)*2 and is then XORed with i.
				aa=aa+ ((char)(myDiskNo[i]+17-(7-i)*2^i)).ToString();
			}

			//将字符串加密返回
			return aa;
		}

		public string Encrypt(string DiskNo)
		{
			string RegNo=DiskNo;
            int char1, char2;
			string aa="";
			for (int i=0;i<8;i++)
			{
				char2=i;
				char1=DiskNo[i]+17-(7-i)*i;
				aa=aa+ ((char)char1).ToString();
			}
			RegNo=aa;
			//将序列号加密，返回加密后的字符串
			return RegNo;
		}

		public string Decrypt(string RegNo)
		{
			string DiskNo=RegNo;
            int char1, char2;
			string aa="";
			for (int i=0;i<8;i++)
			{
				char2=i;
				char1=RegNo[i]-17+(7-i)*i;
				aa=aa+ ((char)char1).ToString();
			}
			DiskNo=aa;
			//将序列号解密，返回解密后的字符串
			return DiskNo;
		}
	}
}
