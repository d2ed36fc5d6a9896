/*
 * Reads a DXF file as pairs of lines, a group code followed by its value, and keeps the current
 * pair in GroupCode and GroupValue for callers. ConsumeGroup advances one pair and converts the
 * value according to the code's range. NextSection and ReadAnEntry build on it, one to find
 * sections and the other to gather an entity's groups into an array indexed by code. The
 * constructor reads up to the first header variable's value and sets IsR12DXF only when that value
 * is AC1009.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Summary description for DXFRead.
	/// </summary>
	public class DXFRead
	{
		private MySections _CurrentSection;
		private ushort _GroupCode;
		private object _GroupValue;
		private StreamReader streamReader;
		private bool _IsR12DXF = false;
		[ Browsable( false ) ]
		public Pelvivel.UltraGraphics.MySections CurrentSection
		{
			get
			{
				return _CurrentSection;
			}
		}
		[ Browsable( false ) ]
		public ushort GroupCode
		{
			get
			{
				return _GroupCode;
			}
		}
		[ Browsable( false ) ]
		public object GroupValue
		{
			get
			{
				return _GroupValue;
			}
		}
		[ DefaultValue( false ), Description( "This property judge the reading file is R12 format or not." ) ]
		public bool IsR12DXF
		{
			get
			{
				return _IsR12DXF;
			}
			set
			{
				_IsR12DXF = value;
			}
		}
		public DXFRead()
		{
		}
		public DXFRead( string fileName )
		{
			// Text is decoded with the GB2312 code page.
			streamReader = new StreamReader( fileName, System.Text.Encoding.GetEncoding( "gb2312" ) );
			try
			{
				// For a file that opens with a header whose first variable is the version, these
				// reads land on that variable's value group.
				ConsumeGroup();
				NextSection();
				ConsumeGroup();
			}
			catch
			{
				streamReader.Close();
				throw;
			}
			if ( (_GroupCode == 1) && ( Convert.ToString( _GroupValue ) == "AC1009" ) )
			{
				_IsR12DXF = true;
			}
		}
		public virtual void Dispose()
		{
			streamReader.Close();
		}
		public bool ConsumeGroup()
		{
			bool groupRead = false;
			char myDecimalSeparator;

			try
			{
				// At end of file ReadLine returns null, which Convert turns into code 0; a
				// non-numeric code line throws and the exception propagates.
				_GroupCode = Convert.ToUInt16( streamReader.ReadLine() );
				string valueLine = streamReader.ReadLine();
				if ( valueLine == null )
				{
					_GroupValue = null;
					groupRead = false;
					return groupRead;
				}
				if ( ( ( _GroupCode >= 0 ) && ( _GroupCode <= 9 ) ) || ( _GroupCode == 999 ) || ( ( _GroupCode >= 1000 ) && ( _GroupCode <= 1009 ) ) )
				{
					_GroupValue = valueLine.Trim();
				}
				else if ( ( ( _GroupCode >= 10 ) && ( _GroupCode <= 59 ) ) || ( ( _GroupCode >= 140 ) && ( _GroupCode <= 147 ) ) || ( ( _GroupCode >= 210 ) && ( _GroupCode <= 239 ) ) || ( ( _GroupCode >= 1010 ) && ( _GroupCode <= 1059 ) ) )
				{
					// The separator is whichever of '.' or ',' the text uses, so "1,5" and "1.5"
					// both give 1.5. An unparsable number leaves a null value but still counts as
					// a read.
					if ( valueLine.IndexOf( '.' ) >= 0 )
						myDecimalSeparator = '.';
					else
						myDecimalSeparator = ',';
					System.Globalization.NumberFormatInfo myFormat = new System.Globalization.NumberFormatInfo();
					myFormat.NumberDecimalSeparator = myDecimalSeparator.ToString();
					try
					{
						_GroupValue = Convert.ToSingle( valueLine.Trim(), myFormat );
					}
					catch
					{
						_GroupValue = null;
					}
				}
				else if ( ( ( _GroupCode >= 60 ) && ( _GroupCode <= 79 ) ) || ( ( _GroupCode >= 170 ) && ( _GroupCode <= 175 ) ) || ( ( _GroupCode >= 1060 ) && ( _GroupCode <= 1079 ) ) )
				{
					if ( valueLine.IndexOf( '.' ) > 0 )
					{
						myDecimalSeparator = '.';
					}
					else
						myDecimalSeparator = ',';
					try
					{
						_GroupValue = Convert.ToInt32( valueLine.Trim() );
					}
					catch
					{
						_GroupValue = null;
					}
				}
				else
				{
					// Codes outside the listed ranges keep the raw, untrimmed line.
					_GroupValue = valueLine;
				}
				groupRead = true;
			}
			finally
			{
				myDecimalSeparator = '.';
			}
			return groupRead;
		}
		public void NextSection()
		{
			// Starting from Unknow means that end of file or an unrecognised name leaves the
			// section as Unknow.
			_CurrentSection = MySections.Unknow;

			while ( ( GroupCode != 0 ) || ( Convert.ToString( GroupValue ) != "SECTION" ) )
			{
				if ( !ConsumeGroup() )
					return;
			}

			ConsumeGroup();
			if ( Convert.ToString( _GroupValue ) == "HEADER" )
			{
				_CurrentSection = MySections.Header;
			}
			else if ( Convert.ToString( _GroupValue ) == "TABLES" )
			{
				_CurrentSection = MySections.Tables;
			}
			else if ( Convert.ToString( _GroupValue ) == "BLOCKS" )
			{
				_CurrentSection = MySections.Blocks;
			}
			else if ( Convert.ToString( _GroupValue ) == "ENTITIES" )
			{
				_CurrentSection = MySections.Entities;
			}
			else if ( Convert.ToString( _GroupValue ) == "CLASSES" )
			{
				_CurrentSection = MySections.Classes;
			}

			// Moves onto the section's first content group.
			ConsumeGroup();
		}

		/// <summary>
		/// Skips to the next group with code groupDel or 0, then stores groups by code until the
		/// next such group. Codes 256 to 999 are dropped, and codes from 1000 up go to the code
		/// minus 744, so 1000 lands at 256. Values is not cleared. Returns groupDel when groups
		/// were stored, and 0 when it met a code 0 first or hit end of file.
		/// </summary>
		public ushort ReadAnEntry( ushort groupDel, ref object[] Values )
		{
			ushort nextCode = 0;

			while ( ( _GroupCode != groupDel ) && ( _GroupCode != 0 ) )
			{
				if ( !ConsumeGroup() )
					return nextCode;
			}

			if ( ( _GroupCode == 0 ) && ( _GroupCode != groupDel ) )
				return nextCode;
			else
			{
				do
				{
					if ( _GroupCode < 256 )
					{
						Values[_GroupCode] = _GroupValue;
					}
					else if ( _GroupCode > 999 )
					{
						Values[_GroupCode - 744] = _GroupValue;
					}
					// At end of file the code becomes 0, which ends this loop.
					ConsumeGroup();
				} while ( ( _GroupCode != groupDel ) && ( _GroupCode != 0 ) );

				nextCode = groupDel;
				return nextCode;
			}
		}

		/// <summary>
		/// Unlike the constructor, this makes no R12 check; it leaves the reader on the first
		/// section's content.
		/// </summary>
		public void Rewind( string fileName )
		{
			streamReader.Close();
			streamReader = new StreamReader( fileName, System.Text.Encoding.GetEncoding( "gb2312" ) );
			ConsumeGroup();
			NextSection();
		}
	}
}
