/*
 * Keeps an ordered list of string key/value records in a plain array that is reallocated through
 * Redim whenever records are added, inserted, removed, cleared or replaced, so its length equals
 * the record count. Add, insert and rename refuse a key already present, comparing with
 * case-sensitive string equality, but Assign and the UserDataRecord setter copy records as given,
 * so lookups act on the first match. Failed lookups return an empty string or false rather than
 * throwing.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// 用户自定义数据类
	/// </summary>
	#region  定义用户自定义数据类
	public class MyUserData
	{
		private MyUserDataRecord[] _UserDataRecord = new MyUserDataRecord[0];

		/// <summary>
		/// 利用用户自定义数据记录来构造并初始化用户自定义数据
		/// </summary>
		public MyUserData()
		{
			_UserDataRecord = (MyUserDataRecord [])Redim (_UserDataRecord, 0);
		}

		#region "添加用户自定义数据记录
		/// <summary>
		/// Returns false, leaving the list unchanged, when newKey exists; otherwise appends,
		/// keeping insertion order.
		/// </summary>
		public bool AddKeyAndValue (string newKey, string newValue) 
		{
			bool bln_Result = false;
			for (int i=0;i < _UserDataRecord.Length;i ++)
			{
				if (_UserDataRecord[i].Key == newKey)
				{
					bln_Result = false;
					return bln_Result;
				}
			}
			// Redim allocates a new array and copies min(old, new length) records; the extra slot
			// starts with null Key and Value.
			_UserDataRecord = (MyUserDataRecord [])Redim  (_UserDataRecord, _UserDataRecord.Length + 1);
			_UserDataRecord[_UserDataRecord.Length-1].Key = newKey;
			_UserDataRecord[_UserDataRecord.Length-1].Value = newValue;
			bln_Result = true;
			return bln_Result;
		}
		#endregion

		#region "将另一个数据类中的数据赋予自身"
		/// <summary>
		/// 将另一个用户自定义数据类中的数据赋予本数据类
		/// </summary>
		public void Assign (MyUserData source) 
		{
			// Replaces every existing record with a copy of the source's; a null source throws.
			_UserDataRecord = (MyUserDataRecord [])Redim (_UserDataRecord, source.UserDataRecord.Length);
			for (int i=0; i<_UserDataRecord.Length; i++) 
			{
				_UserDataRecord[i].Key = source.UserDataRecord[i].Key; 
				_UserDataRecord[i].Value = source.UserDataRecord[i].Value;
			}
		}
		#endregion

		#region "修改用户自定义数据记录"
		/// <summary>
		/// 通过键名修改用户自定义数据记录中的键值
		/// </summary>
		public bool ChangeValueByKey (string originKey, string newValue) 
		{
			bool bln_Result = false;

			// Only the first matching record is changed.
			for (int i=0; i<_UserDataRecord.Length; i++)
			{
				if (_UserDataRecord[i].Key == originKey)
				{
					_UserDataRecord[i].Value = newValue;
					bln_Result = true;
					return bln_Result;
				}
			}

			return bln_Result;
		}
		#endregion

		#region "删除所有用户自定义数据记录"
		/// <summary>
		/// 删除所有用户自定义数据记录
		/// </summary>
		public void ClearAll () 
		{
			_UserDataRecord = (MyUserDataRecord [])Redim (_UserDataRecord, 0);
		}
		#endregion

		#region "删除用户自定义数据记录"
		/// <summary>
		/// 通过键名删除用户自定义数据记录中的一个记录
		/// </summary>
		public bool DeleteRecordByKey (string originKey) 
		{
			bool bln_Result = false;
			int index=-1;
			for (int i=0; i<_UserDataRecord.Length; i++)
			{
				if (_UserDataRecord[i].Key == originKey)
				{
					index = i;
					break; 
				}
			}

			if (index > -1)
			{
				// Shifts later records one slot left, then Redim drops the duplicated last slot:
				// deleting b from [a,b,c] gives [a,c,c], then [a,c].
				for (int i=index; i<_UserDataRecord.Length-1; i++)
				{
					_UserDataRecord[i].Key = _UserDataRecord[i+1].Key;
					_UserDataRecord[i].Value = _UserDataRecord[i+1].Value;
				}
				_UserDataRecord = (MyUserDataRecord [])Redim (_UserDataRecord, _UserDataRecord.Length - 1);
				bln_Result = true ;
			}

			return bln_Result;
		}
		#endregion

		/// <summary>
		/// 系统重新定义数组大小
		/// </summary>
		#region "客户修改数组大小程序"
		public static System.Array Redim (System.Array origArray, int desiredSize)
		{
			// Get the type of origArray.
			System.Type t = origArray.GetType().GetElementType();
			// Use the type to allocate a new array of the given size.
			System.Array newArray = System.Array.CreateInstance(t, desiredSize);
			// Copy the specified number of elements from origArray to newArray.
			System.Array.Copy(origArray, 0, newArray, 0,
				System.Math.Min(origArray.Length, desiredSize));
			// Return newArray.   
			return newArray;
		}
		#endregion

		#region "返回用户自定义数据记录的数量"
		public int GetCount () 
		{
			return _UserDataRecord.Length;
		}
		#endregion

		#region "返回用户自定义数据记录中指定位置的键名"
		/// <summary>
		/// Out-of-range n returns an empty string instead of throwing; with 3 records, n = 5 gives
		/// an empty string.
		/// </summary>
		public string GetKeyByNo (int n) 
		{
			string str_Result = "";
			for (int i=0; i<_UserDataRecord.Length; i++)
			{
				if (i == n)
				{
					str_Result = _UserDataRecord[i].Key ;
					return str_Result;
				}
			}
			return str_Result;
		}
		#endregion

		#region "返回用户自定义数据记录中指定键名的键值"
		/// <summary>
		/// An absent key yields an empty string.
		/// </summary>
		public string GetValueByKey (string originKey) 
		{
			string str_Result = "";
			for (int i=0; i<_UserDataRecord.Length; i++)
			{
				if (_UserDataRecord[i].Key == originKey)
				{
					str_Result = _UserDataRecord[i].Value;
					return str_Result;
				}
			}
			return str_Result;
		}
		#endregion

		#region "插入用户自定义数据记录"
		/// <summary>
		/// 在指定位置的前或后插入一个记录，如果before为true，则插在前面，反之则插在后面
		/// </summary>
		public bool InsertKeyAndValue (string newKey, string newValue,int index, bool before) 
		{
			bool bln_Result = false;
			for (int i=0;i < _UserDataRecord.Length;i ++)
			{
				if (_UserDataRecord[i].Key == newKey)
				{
					return bln_Result;
				}
			}
			
			// index may run from 0 to the old count when before is true, or -1 to count-1 when
			// false; inserting n at 1 in [a,b,c] gives [a,n,b,c] before, [a,b,n,c] after.
			_UserDataRecord = (MyUserDataRecord [])Redim (_UserDataRecord, _UserDataRecord.Length + 1);
			if(before==true)
			{
				for (int i=_UserDataRecord.Length - 1; i>index; i--)
				{
					_UserDataRecord[i].Key = _UserDataRecord[i-1].Key;
					_UserDataRecord[i].Value = _UserDataRecord[i-1].Value;
				}
				_UserDataRecord[index].Key = newKey;
				_UserDataRecord[index].Value = newValue;
			}
			else
			{
				for (int i=_UserDataRecord.Length - 1; i>index + 1; i--)
				{
					_UserDataRecord[i].Key = _UserDataRecord[i-1].Key;
					_UserDataRecord[i].Value = _UserDataRecord[i-1].Value;
				}
				_UserDataRecord[index + 1].Key = newKey;
				_UserDataRecord[index + 1].Value = newValue;	
			}
			bln_Result = true;
			return bln_Result;
		}
		#endregion

		#region "重命名键名"
		public bool RenameKey (string oldKey, string newKey) 
		{
			bool bln_Result = false;
			for (int i=0;i < _UserDataRecord.Length;i ++)
			{
				// When newKey equals oldKey this check is skipped, so success depends only on
				// oldKey existing.
				if (_UserDataRecord[i].Key == newKey && newKey != oldKey)
				{
					return bln_Result;
				}
			}
			// Renames every record holding oldKey, not only the first.
			for (int i=0; i<_UserDataRecord.Length; i++)
			{
				if (_UserDataRecord[i].Key == oldKey)
				{
					_UserDataRecord[i].Key = newKey;
					bln_Result = true;
				}
			}
			return bln_Result;
		}
		#endregion

		/// <summary>
		/// 用户自定义数据记录
		/// </summary>
		#region "用户自定义数据记录"
		[Description("This property specifies the user data record"), Browsable (false)]
		public MyUserDataRecord[] UserDataRecord
		{
			get	
			{
				// Returns the internal array itself, so edits to its elements change this object's
				// records.
				return _UserDataRecord;
			}
			set	
			{
				SetUserDataRecord(value);
			}
		}

		private void SetUserDataRecord(MyUserDataRecord[] newUserDataRecord) 
		{
			// Copies into a new array, so later edits to the caller's array do not reach this
			// object; a null array throws.
			_UserDataRecord = (MyUserDataRecord[])Redim (_UserDataRecord, newUserDataRecord.Length);
			for (int i=0; i<_UserDataRecord.Length; i++) 
			{
				_UserDataRecord[i].Key = newUserDataRecord[i].Key;
				_UserDataRecord[i].Value = newUserDataRecord[i].Value;
			}
		}
		#endregion
	}
	#endregion
}
