/*
 * Keeps a library of named composite shapes in one MemoryStream and offers lookup, insert,
 * replace, rename, delete, file load and save, and thumbnail rendering over it. The stream holds a
 * length-prefixed tag followed by back-to-back records. Each record holds a name, an Int32 byte
 * size, width and height, user-data key/value pairs, then a shape count and each shape's type name
 * and own serialized data. Every private Read and Write helper seeks LibraryStream to a given
 * start offset and reports both the bytes it covered and the position after it, so callers chain
 * the helpers by feeding each returned position into the next call. Lookups scan records linearly
 * from just past the tag, skipping each one by its size field. The isOldLibrary flag switches the
 * readers to a legacy layout, while the writers always produce the newer layout.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Management;

namespace Pelvivel.UltraGraphics
{
    //**************** MyLibrary ******************

    public class MyLibrary
    {
        /// <summary>
        /// Written as a BinaryWriter string: one length byte then 19 ASCII bytes, so a fresh
        /// library's stream is 20 bytes long.
        /// </summary>
        public const string TCAD_LIB_TAG = "TCADLIBXP.NET200707";
        /// <summary>
        /// Ten characters long, the same count ReadLibraryTag reads for a legacy tag.
        /// </summary>
        public const string OLD_TCAD_LIB_TAG = "TCADLIBX.a";

        /// <summary>
        /// Holds the whole library image. Each helper repositions it, so its Position after a
        /// public call means nothing to callers. DeleteShape and
        /// ReplaceOldLibraryTagtoNewLibraryTag swap in a new instance, so references kept outside
        /// go stale.
        /// </summary>
        public MemoryStream LibraryStream;
        /// <summary>
        /// Serves as the shape factory for ReadShapes, the bounding-rectangle source for
        /// WriteShapes and the zoom holder for thumbnails; ReadShapes clears its shapes and resets
        /// its Zoom to 1 on each call.
        /// </summary>
        public MyCAD myCAD;

        /// <summary>
        /// Used only by CombineShapesCount; the other public methods take the encoding as a
        /// parameter. It matters only when reading legacy records, where it is passed to
        /// Encoding.GetEncoding.
        /// </summary>
        private string _Encoding = "";
        private string _FileName = "";

        /// <summary>
        /// Selects the legacy read layout in ReadLibraryTag, ReadCombineShapeName,
        /// ReadUserDataRecords and ReadShapes; set by LoadFromFile, IsOldLibraryFile and
        /// UpdateToCurrent.
        /// </summary>
        private bool isOldLibrary = false;

        [DefaultValue("")]
        [Description("This property specifies the encoding of library")]
        public string Encoding
        {
            get
            {
                return _Encoding;
            }
            set
            {
                _Encoding = value;
            }
        }


        [DefaultValue("")]
        [Description("This property specifies the file name of library")]
        public string FileName
        {
            get
            {
                return _FileName;
            }
        }

        [DefaultValue(0)]
        [Description("This property specifies the count of combine shape in library")]
        public int CombineShapesCount
        {
            get
            {
                // Recounts by walking every record on each access, so a loop bounded by this
                // property rescans the stream on every iteration.
                return GetCombineShapesCount(_Encoding);
            }
        }


        /// <summary>
        /// Starts with a stream containing only the current tag, so lookups see an empty library.
        /// </summary>
        public MyLibrary()
        {
            long count = 0;
            long position = 0;

            _FileName = "";
            LibraryStream = new MemoryStream();
            myCAD = new MyCAD();
            WriteLibraryTag(ref count, ref position);
        }

        public MyLibrary(string fileName)
        {

            long count = 0;
            long position = 0;

            _FileName = "";
            LibraryStream = new MemoryStream();
            myCAD = new MyCAD();
            // The tag is written first so that, if the file cannot be opened, the library stays an
            // empty current-format one; the result of LoadFromFile is discarded.
            WriteLibraryTag(ref count, ref position);
            LoadFromFile(fileName);
        }

        public virtual void Dispose()
        {
            // Closes the stream and disposes myCAD; the instance is unusable afterward.
            LibraryStream.Close();
            myCAD.Dispose();
        }

        public void SaveToFile(string fileName)
        {
            // FileMode.Create overwrites an existing file. The full stream, tag included, is
            // copied verbatim, and LibraryStream is left positioned at its end.
            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            byte[] bytes = new byte[LibraryStream.Length];

            // Rewinds so the copy starts at the tag; the reader shares LibraryStream's position.
            LibraryStream.Position = 0;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);
            binaryReader.Read(bytes, 0, bytes.Length);
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Flush();
            fileStream.Close();
        }

        /// <summary>
        /// On success the stream is replaced by the file's bytes verbatim and FileName is set. An
        /// exception caught at any step yields false and an empty FileName.
        /// </summary>
        public bool LoadFromFile(string fileName)
        {
            bool Result = true;
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(fileName, FileMode.Open);
                byte[] bytes = new byte[fileStream.Length];
                BinaryReader binaryReader = new BinaryReader(fileStream);

                // Only the leading string is read to choose the format: a file counts as legacy
                // when this string is none of the three newer tags. An exception here, such as on
                // a file too short to hold a string, is caught below.
                string st = binaryReader.ReadString();
                if((st == MyLibrary.TCAD_LIB_TAG) || (st == "TCADLIBXP.NET") || (st == "TCADLIBXP.NET200704"))
                {
                    isOldLibrary = false;
                }
                else
                {
                    isOldLibrary = true;
                }
                // Rewinds so the byte copy includes the tag, which ReadLibraryTag later re-reads
                // from offset 0.
                fileStream.Position = 0;

                binaryReader.Read(bytes, 0, bytes.Length);
                LibraryStream.Position = 0;
				// SetLength(0) drops any previous content longer than the file.
				LibraryStream.SetLength(0);
				LibraryStream.Write(bytes, 0, bytes.Length);
				fileStream.Close();
				_FileName = fileName;
			}
			catch
			{
				if(fileStream != null)
					fileStream.Close();
				_FileName = "";
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Truncates to zero and rewrites the current tag; isOldLibrary is left unchanged.
		/// </summary>
		public void Clear()
		{
            long count = 0;
            long position = 0;

            LibraryStream.SetLength(0);
 			WriteLibraryTag(ref count, ref position);
		}

		/// <summary>
		/// Appends at the current stream end. No check is made for an existing record with the same
		/// name, so GetExistShape then finds whichever copy comes first.
		/// </summary>
		public void AppendNewShape(string combineShapeName, MyShape[] lstShape, MyUserData myUserData, int baseWidth, int baseHeight)
		{    
			InsertNewShape(Convert.ToInt32(LibraryStream.Length), combineShapeName, lstShape, myUserData, baseWidth, baseHeight);
		}

		/// <summary>
		/// Returns false and leaves every ref argument untouched when the name is not found.
		/// Otherwise it reads the parts in the order InsertNewShape wrote them, each call starting
		/// where the previous one stopped; the name and size are read only to move past them.
		/// </summary>
		public bool GetCombineShape(string combineShapeName, ref PointF[] lstLinkPoint, ref MyShape[] lstShape, ref MyUserData myUserData, ref int mWidth, ref int mHeight, bool isConvertToLink, string encoding) 
		{
			bool Result = false;

			long position = 0;
			long size = 0; 
			long count = 0;
			if(GetExistShape(combineShapeName, ref position, ref size, encoding))
			{
				ReadCombineShapeName(position, ref count, ref position, encoding);
				ReadCombineShapeSize(position, ref count, ref position);
				ReadWidthHeight(position, ref mWidth, ref mHeight, ref count, ref position);
				ReadUserDataRecords(position, ref myUserData, ref count, ref position, encoding);
				// With isConvertToLink true, link-point shapes go into lstLinkPoint as centre
				// points instead of into lstShape.
				ReadShapes(ref lstShape, ref lstLinkPoint, position, ref count, ref position, mWidth, mHeight, isConvertToLink, encoding);
   
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// Builds a new stream from the bytes before the record and the bytes after it, then closes
		/// the old one. Example: a record at offset 20 with total size 50 in a 100-byte stream
		/// keeps bytes 0 to 19 and 70 to 99, giving 50 bytes.
		/// </summary>
		public void DeleteShape(string combineShapeName, string encoding)
		{
			long position = 0, size = 0;
            byte[] bytes = new byte[0];

			if(GetExistShape(combineShapeName, ref position, ref size, encoding))
			{
				MemoryStream tmpStream = new MemoryStream();
				// The old stream is kept through tmpStream while LibraryStream is replaced, so the
				// reader below draws from the old bytes.
				tmpStream = LibraryStream;
				tmpStream.Position = 0;
				LibraryStream = new MemoryStream();
                bytes = (byte[])(MyLibrary.Redim(bytes, position));
				BinaryReader binaryReader = new BinaryReader(tmpStream);
				binaryReader.Read(bytes, 0, bytes.Length);
				LibraryStream.Write(bytes, 0, bytes.Length);
				LibraryStream.Flush();
				// Skipped when the record ended the stream, so no zero-length tail is copied.
				if(tmpStream.Length - (position + size) > 0)
				{
					tmpStream.Position = (position + size);
					bytes = (byte[])(MyLibrary.Redim(bytes, tmpStream.Length - position - size));
					binaryReader.Read(bytes, 0, bytes.Length);
					LibraryStream.Write(bytes, 0, bytes.Length);
					LibraryStream.Flush();
				}
				tmpStream.Close();
			}
		}

		/// <summary>
		/// Keeps the record's original slot: the position found before deletion becomes the insert
		/// offset, so record order is preserved. Returns false without changes when the name is
		/// absent.
		/// </summary>
		public bool ReplaceExistShape(string combineShapeName, MyShape[] lstShape, MyUserData myUserData, int baseWidth, int baseHeight, string encoding)
		{
			bool Result = false;

			long position = 0, size = 0;
			if(GetExistShape(combineShapeName, ref position, ref size, encoding))
			{
				DeleteShape(combineShapeName, encoding);
				InsertNewShape(position, combineShapeName, lstShape, myUserData, baseWidth, baseHeight);
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// Reads the tag under the current isOldLibrary layout to find where records begin. It then
		/// rebuilds the stream as the current tag followed by the untouched record bytes; the
		/// records themselves are not converted.
		/// </summary>
		public void ReplaceOldLibraryTagtoNewLibraryTag()
		{
            LibraryStream.Position = 0;
            long count = 0;
            long position = 0;

            byte[] bytes = new byte[0];

			// ReadLibraryTag rewinds by itself and returns the offset just past the tag in
			// position.
			ReadLibraryTag(ref count, ref position);
            bytes = (byte[])(MyLibrary.Redim(bytes, LibraryStream.Length - position));
			LibraryStream.Position = position;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);
			binaryReader.Read(bytes, 0, bytes.Length);
			LibraryStream = new MemoryStream();
			count = 0;
			position = 0;
			WriteLibraryTag(ref count, ref position);
			LibraryStream.Write(bytes, 0, bytes.Length);
			LibraryStream.Flush();
		}

		/// <summary>
		/// On success, position is the record's start offset and size its total byte length: the
		/// name's bytes, the stored size, and four for the size field. Example: a 6-byte name and a
		/// stored size of 40 give 6 + 40 + 4 = 50. An empty stream returns false with both refs
		/// unchanged. Any other miss also returns false but leaves position and size set from the
		/// last record scanned.
		/// </summary>
		public bool GetExistShape(string combineShapeName, ref long position, ref long size, string encoding) 
		{
			bool Result = false;

			if(LibraryStream.Length == 0)
				return Result; 

			position = -1;
			long count = 0;
			long newPosition = 0;

			ReadLibraryTag(ref count, ref newPosition);
			// Each iteration reads a name; on a miss newPosition moves past the size field and
			// then by the stored size, landing on the next record's name.
			for(long recordPosition = newPosition; recordPosition < LibraryStream.Length; recordPosition = newPosition)
			{
				position = recordPosition;
				if(combineShapeName == ReadCombineShapeName(newPosition, ref count, ref newPosition, encoding))
				{
					long nameCount = count;
					size = ReadCombineShapeSize(newPosition, ref count, ref newPosition);
					size = nameCount + size + count;
					Result = true;
					break;
				}
				else
				{
					size = ReadCombineShapeSize(newPosition, ref count, ref newPosition);
					newPosition += size;
				}
			}

			// Still -1 only if the loop never ran, that is, no record follows the tag.
			if(position == -1)
				Result = false;
			return Result;
		}

		/// <summary>
		/// Walks the records by name then size, jumping by each stored size, and counts how many
		/// start before the stream end; an empty stream gives 0.
		/// </summary>
		public int GetCombineShapesCount(string encoding) 
		{
			int Result = 0;

			long position = 0;

			if(LibraryStream.Length == 0)
				return Result; 
	
			LibraryStream.Position = 0;
            long count = 0;
            ReadLibraryTag(ref count, ref position);
			long recordPosition;
			for(recordPosition = position; recordPosition < LibraryStream.Length; recordPosition = position)
			{
				ReadCombineShapeName(position, ref count, ref position, encoding);
				int size = ReadCombineShapeSize(position, ref count, ref position);
				position += size;
				Result++;
			}
			return Result;
		}

		/// <summary>
		/// Returns the name of the record at zero-based index id, scanning the whole stream even
		/// after a match. A negative or out-of-range id, or an empty stream, returns an empty
		/// string.
		/// </summary>
		public string GetCombineShapeNameById(int id, string encoding)
		{
			string Result = "";

			long position = 0;
			int index = 0;

			if(LibraryStream.Length == 0)
				return Result; 

			LibraryStream.Position = 0;
            long count = 0;
            ReadLibraryTag(ref count, ref position);
			long recordPosition;
			for(recordPosition = position; recordPosition < LibraryStream.Length; recordPosition = position)
			{
				string tmpStr = ReadCombineShapeName(position, ref count, ref position, encoding);
				if(index == id)
					Result = tmpStr;
				long size = ReadCombineShapeSize(position, ref count, ref position);
				position += size;
				index++;
			}
			return Result;
		}

		/// <summary>
		/// Renders the named shape into a new square bitmap square pixels on a side, replacing
		/// whatever bitmap referred to; disposing it is left to the caller. A missing name leaves w
		/// and h at 0, which are forced to 1, so the result is just the background fill.
		/// </summary>
		public void GetCombineShapeImage(string combineShapeName, double square, ref Bitmap bitmap, Color backColor, string encoding)
		{
			PointF[] lstLinkPoint = new PointF[0];
            MyShape[] lstShape = new MyShape[0];
            int w = 0, h = 0;
			MyUserData myUserData = new MyUserData();
			GetCombineShape(combineShapeName, ref lstLinkPoint, ref lstShape, ref myUserData, ref w, ref h, false, encoding);
			if(w == 0)
				w = 1;
			if(h == 0)
				h = 1;

			// Fits the larger of w and h into square minus a two-pixel margin. Example: square
			// 100, w 49, h 24: 100/49 is the smaller ratio, so Zoom = 98/49 = 2, then offsetX =
			// (100 - 98)/2 = 1 and offsetY = (100 - 48)/2 = 26.
			if(square / w < square / h)
				myCAD.Zoom = (square - 2) / w;
			else
				myCAD.Zoom = (square - 2) / h;
			bitmap = new Bitmap(Convert.ToInt32(square), Convert.ToInt32(square));
			Graphics graphics = Graphics.FromImage(bitmap);
			SolidBrush brush = new SolidBrush(backColor);
			graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
			brush.Dispose();
			int offsetX = Convert.ToInt32((square - w * myCAD.Zoom) / 2);
			int offsetY = Convert.ToInt32((square - h * myCAD.Zoom) / 2);

			for(int i = 0; i < lstShape.Length; i++)
			{
                // GetCombineShape was called with isConvertToLink false, so link points arrive in
                // lstShape and are skipped here.
                if (!(lstShape[i] is MyLinkPoint))
				{
					// The pixel offsets are divided by Zoom before shifting the shape's points.
					// The shape is shifted, drawn, then shifted back by the negated amounts.
					OffsetAllPoints(lstShape[i], Convert.ToSingle(offsetX / myCAD.Zoom), Convert.ToSingle(offsetY / myCAD.Zoom));
					lstShape[i].Draw(graphics);
					OffsetAllPoints(lstShape[i], Convert.ToSingle(-offsetX / myCAD.Zoom), Convert.ToSingle(-offsetY / myCAD.Zoom));
				}
                // Every loaded shape, drawn or not, is disposed here, since GetCombineShape
                // created them only for this rendering.
                lstShape[i].Dispose();
            }
			graphics.Dispose();
		}


		/// <summary>
		/// Reads the record, deletes it and inserts a copy under newName at the old offset, keeping
		/// its place in the order. Returns false without changes if oldName is absent. The width
		/// and height passed on are those read from the record.
		/// </summary>
		public bool RenameCombineShapeName(string oldName, string newName, string encoding)
		{
			bool Result = false;
			long position = 0;
			long size = 0;
            
			PointF[] lstLinkPoint = new PointF[0];
            MyShape[] lstShape = new MyShape[0];
            int w = 0, h = 0;
			MyUserData myUserData = new MyUserData();

			if(GetExistShape(oldName, ref position, ref size, encoding))
			{
				GetCombineShape(oldName, ref lstLinkPoint, ref lstShape, ref myUserData, ref w, ref h, false, encoding);
				DeleteShape(oldName, encoding);
				InsertNewShape(position, newName, lstShape, myUserData, w, h);
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// Opens the file only to read its first string and sets isOldLibrary when that string is
		/// not a newer tag. It never clears the flag, and exceptions from opening or reading reach
		/// the caller.
		/// </summary>
		public void IsOldLibraryFile(string fileName)
		{
			FileStream fileStream = new FileStream(fileName, FileMode.Open);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			string st = binaryReader.ReadString();
			if((st != MyLibrary.TCAD_LIB_TAG) && (st != "TCADLIBXP.NET") && (st != "TCADLIBXP.NET200704"))
				isOldLibrary = true;
			fileStream.Close();
		}

		/// <summary>
		/// Rewrites every record in the newer layout, decoding legacy names and text with the
		/// gb2312 encoding. It then replaces the tag and clears isOldLibrary.
		/// </summary>
		public void UpdateToCurrent(string fileName)
		{
			string sTmpName; 
			MyShape[] tmpMyShape = new MyShape[0];
			MyUserData tmpMyUserData = new MyUserData();
			int tmpWidth = 0, tmpHeight = 0;
            PointF[] tmpLinkpoints = new PointF[0];

            // The count is recomputed on each iteration through CombineShapesCount, which uses the
            // Encoding property rather than gb2312.
            for (int i = 0; i < CombineShapesCount; i++)
			{
				sTmpName = GetCombineShapeNameById(i,"gb2312");
				GetCombineShape(sTmpName, ref tmpLinkpoints, ref tmpMyShape, ref tmpMyUserData, ref tmpWidth, ref tmpHeight, false, "gb2312");
				// ReplaceExistShape deletes the record and reinserts it at the same offset through
				// the writers, which always use the newer layout.
				ReplaceExistShape(sTmpName, tmpMyShape, tmpMyUserData, tmpWidth, tmpHeight, "gb2312");
			}
			// The tag is replaced last, after all records, and the flag is cleared only then.
			ReplaceOldLibraryTagtoNewLibraryTag();
			isOldLibrary = false;
        }


        /// <summary>
        /// Returns a new array of the same element type with length desiredSize, copying as many
        /// leading elements as fit. Growing pads with default values and 0 empties it; the original
        /// array is not modified. Example: a 3-element array redimmed to 5 keeps its 3 items
        /// followed by two default entries.
        /// </summary>
        public static System.Array Redim(System.Array origArray, long desiredSize)
        {
            System.Type t = origArray.GetType().GetElementType();
            System.Array newArray = System.Array.CreateInstance(t, desiredSize);
            System.Array.Copy(origArray, 0, newArray, 0, System.Math.Min(origArray.Length, desiredSize));

            return newArray;
        }

        /// <summary>
        /// Shifts the shape's points, link points and text anchor in place by the same amount;
        /// calling it again with negated offsets restores them.
        /// </summary>
        private void OffsetAllPoints(MyShape aShape, float offsetX, float offsetY)
		{
            int i;

			for(i = 0; i < aShape.GetPointsCount(); i++)
			{
                aShape.ThePoints[i].X = aShape.ThePoints[i].X + offsetX;
			    aShape.ThePoints[i].Y = aShape.ThePoints[i].Y + offsetY;
            }

			for(i = 0; i < aShape.GetLinkPointsCount(); i++)
			{
                aShape.LinkPoints[i].X = aShape.LinkPoints[i].X + offsetX;
			    aShape.LinkPoints[i].Y = aShape.LinkPoints[i].Y + offsetY;
			}

			aShape.TextOutPoint.X = aShape.TextOutPoint.X + offsetX;
			aShape.TextOutPoint.Y = aShape.TextOutPoint.Y + offsetY;

		}

		/// <summary>
		/// Rewinds to offset 0, reads the tag in the layout isOldLibrary selects, and returns its
		/// text, with position set to the first record's offset. A stream no longer than
		/// TCAD_LIB_TAG.Length (19 bytes) is not read: the result is empty, and count and position
		/// keep their incoming values.
		/// </summary>
		private string ReadLibraryTag(ref long count, ref long position)
		{
			string result = "";
			LibraryStream.Position = 0;
			if(LibraryStream.Length > TCAD_LIB_TAG.Length)
			{
				// Legacy tags are a fixed ten characters with no length prefix.
				if(isOldLibrary)
				{
					BinaryReader binaryReader = new BinaryReader(LibraryStream);
					char[] chLibraryTag = new char[10];
					for(int i = 0; i < 10; i++)
					{
						chLibraryTag[i] = binaryReader.ReadChar();
					}
					result = new string(chLibraryTag);
					count = 10;
					position = LibraryStream.Position;
				}
				else
				{
					BinaryReader binaryReader = new BinaryReader(LibraryStream);
					result = binaryReader.ReadString();
					count = result.Length;
					position = LibraryStream.Position;
                    // Records on myCAD.DiskFileVersion which newer tag the library carried; any
                    // other string leaves it unchanged.
                    if(result == "TCADLIBXP.NET")
                        myCAD.DiskFileVersion = "XP.NET";
                    else if(result  == "TCADLIBXP.NET200704")
                        myCAD.DiskFileVersion = "XP.NET200704";
                    else if(result == MyLibrary.TCAD_LIB_TAG)
                        myCAD.DiskFileVersion = "XP.NET200707";
				}
			}
			return result;
		}

		/// <summary>
		/// Legacy names are a single length byte, so at most 255 bytes, followed by bytes decoded
		/// with the given encoding; newer names are BinaryReader strings. count is the bytes
		/// consumed and nowPosition the offset right after the name.
		/// </summary>
		private string ReadCombineShapeName(long fromPosition, ref long count, ref long nowPosition, string encoding)
		{
			string Result = "";

			LibraryStream.Position = fromPosition;
			if(isOldLibrary)
			{
				BinaryReader binaryReader = new BinaryReader(LibraryStream, System.Text.Encoding.Default);
				byte bNameLen = binaryReader.ReadByte();
				byte[] baName = new byte[bNameLen];
				binaryReader.Read(baName, 0, bNameLen);
				System.Text.Encoding tEncoding;
				tEncoding = System.Text.Encoding.GetEncoding(encoding);
				Result = tEncoding.GetString(baName);

				count = bNameLen + 1;
				nowPosition = LibraryStream.Position;
			}
			else
			{
				BinaryReader binaryReader = new BinaryReader(LibraryStream);
				Result = binaryReader.ReadString();

				count = LibraryStream.Position - fromPosition;
				nowPosition = LibraryStream.Position;
			}
			return Result;
		}

        /// <summary>
        /// Reads the Int32 that InsertNewShape back-patches: the byte length of the width/height,
        /// user-data and shapes sections, excluding the name and this field itself.
        /// </summary>
        private int ReadCombineShapeSize(long fromPosition, ref long count, ref long nowPosition)
        {
            int nTmpSize = 0;
            LibraryStream.Position = fromPosition;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);
            nTmpSize = binaryReader.ReadInt32();

            count = 4;
            nowPosition = LibraryStream.Position;
            return nTmpSize;
        }

        /// <summary>
        /// Clears userDataRecords first, then reads an Int32 pair count followed by that many
        /// key/value pairs, adding each in order. Legacy pairs are Int32-length-prefixed byte runs
        /// decoded with the encoding; newer pairs are BinaryReader strings.
        /// </summary>
        private bool ReadUserDataRecords(long fromPosition, ref MyUserData userDataRecords, ref long count, ref long nowPosition, string encoding)
        {
            bool Result = false;
            int i;

            userDataRecords.ClearAll();
            LibraryStream.Position = fromPosition;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);

            int udCount = binaryReader.ReadInt32();
            count = 4;

            for (i = 0; i < udCount; i++)
            {
                string _key = "";
                string _value = "";

                if (isOldLibrary)
                {
                    int keyLength = binaryReader.ReadInt32();
                    count += 4;
                    byte[] baKey = new byte[keyLength];
                    binaryReader.Read(baKey, 0, keyLength);

                    System.Text.Encoding tEncoding;
                    tEncoding = System.Text.Encoding.GetEncoding(encoding);
                    _key = tEncoding.GetString(baKey);

                    int valueLength = binaryReader.ReadInt32();
                    count += 4;
                    byte[] baValue = new byte[valueLength];
                    binaryReader.Read(baValue, 0, valueLength);
                    _value = tEncoding.GetString(baValue);
                }
                else
                {
                    _key = binaryReader.ReadString();
                    _value = binaryReader.ReadString();
                    // count becomes the total bytes read since fromPosition.
                    count = LibraryStream.Position - fromPosition;
                }
                userDataRecords.AddKeyAndValue(_key, _value);
            }
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Reads the two Int32s written by WriteWidthHeight, 8 bytes in all.
        /// </summary>
        private bool ReadWidthHeight(long fromPosition, ref int mWidth, ref int mHeight, ref long count, ref long nowPosition)
        {
            bool Result = false;

            LibraryStream.Position = fromPosition;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);
            mWidth = binaryReader.ReadInt32();
            mHeight = binaryReader.ReadInt32();
            count = 8;
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Rebuilds lstShape and lstLinkPoint from scratch and scales the stored coordinates back
        /// up by mWidth and mHeight. Each shape starts with its type name: a fixed 16 characters in
        /// legacy files, trimmed before use, or a BinaryReader string otherwise.
        /// myCAD.CreateShapeByName turns that name into an instance, which loads the rest of its
        /// own data.
        /// </summary>
        private bool ReadShapes(ref MyShape[] lstShape, ref System.Drawing.PointF[] lstLinkPoint, long fromPosition, ref long count, ref long nowPosition, int mWidth, int mHeight, bool isConvertToLink, string encoding)
        {
            bool Result = false;
            int i;

            lstShape = (MyShape[])(MyLibrary.Redim(lstShape, 0));
            lstLinkPoint = (PointF[])(MyLibrary.Redim(lstLinkPoint, 0));

            LibraryStream.Position = fromPosition;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);
            int shapeCount = binaryReader.ReadInt32();
            count = 4L;

            // Resets the shared factory so shapes from earlier reads don't linger in it.
            myCAD.Zoom = 1;
            myCAD.DeleteAllShapes();

            long tmpPosition;
            long endPosition;

            if (shapeCount > 0)
            {
                for (int j = 0; j < shapeCount; j++)
                {
                    string tmpTypeStr = "";
                    if (isOldLibrary)
                    {
                        char[] typeNameChars = new char[16];
                        for (int k = 0; k < 16; k++)
                            typeNameChars[k] = binaryReader.ReadChar();
                        tmpTypeStr = new string(typeNameChars);
                        count = count + 16;
                    }
                    else
                    {
                        tmpTypeStr = binaryReader.ReadString();
                        // Counts the name as its characters plus one prefix byte.
                        count = count + tmpTypeStr.Length + 1;
                    }

                    tmpPosition = LibraryStream.Position;

                    // Link points are matched by either the newer full type name or the trimmed
                    // legacy name.
                    if ((isConvertToLink) && ((tmpTypeStr == "Pelvivel.UltraGraphics.MyLinkPoint") || (tmpTypeStr.Trim() == "TMyLinkPoint")))
                    {
                        MyShape linkPointShape = myCAD.CreateShapeByName(tmpTypeStr.Trim());
                        if (!isOldLibrary)
                            linkPointShape.LoadFromStream(LibraryStream);
                        else
                            linkPointShape.LoadFromOldStream(LibraryStream, encoding);
                        endPosition = LibraryStream.Position;
                        count = count + endPosition - tmpPosition;

                        // Only the point coordinates are scaled here; the centre of the scaled
                        // points becomes the link point, and the shape itself is disposed.
                        for (i = 0; i < linkPointShape.GetPointsCount(); i++)
                        {
                            linkPointShape.ThePoints[i].X = linkPointShape.ThePoints[i].X * mWidth;
                            linkPointShape.ThePoints[i].Y = linkPointShape.ThePoints[i].Y * mHeight;
                        }

                        lstLinkPoint = (PointF[])(MyLibrary.Redim(lstLinkPoint, lstLinkPoint.Length + 1));

                        lstLinkPoint[lstLinkPoint.Length - 1] = linkPointShape.GetCenterPoint();
                        linkPointShape.Dispose();
                    }
                    else
                    {
                        lstShape = (MyShape[])(MyLibrary.Redim(lstShape, lstShape.Length + 1));
                        lstShape[lstShape.Length - 1] = myCAD.CreateShapeByName(tmpTypeStr.Trim());
                        if (!isOldLibrary)
                            lstShape[lstShape.Length - 1].LoadFromStream(LibraryStream);
                        else
                            lstShape[lstShape.Length - 1].LoadFromOldStream(LibraryStream, encoding);

                        lstShape[lstShape.Length - 1].Name = "";
                        endPosition = LibraryStream.Position;
                        count = count + endPosition - tmpPosition;
                        // Stored points are fractions of the base size, so multiplying by mWidth
                        // and mHeight gives coordinates with the box's top-left at the origin.
                        // Example: 0.5 with mWidth 50 becomes 25.
                        for (i = 0; i < lstShape[lstShape.Length - 1].GetPointsCount(); i++)
                        {
                            lstShape[lstShape.Length - 1].ThePoints[i].X = lstShape[lstShape.Length - 1].ThePoints[i].X * mWidth;
                            lstShape[lstShape.Length - 1].ThePoints[i].Y = lstShape[lstShape.Length - 1].ThePoints[i].Y * mHeight;
                        }
                        lstShape[lstShape.Length - 1].TextOutPoint.X = lstShape[lstShape.Length - 1].TextOutPoint.X * mWidth;
                        lstShape[lstShape.Length - 1].TextOutPoint.Y = lstShape[lstShape.Length - 1].TextOutPoint.Y * mHeight;
                    }
                }
            }
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Always writes the newer tag at offset 0, overwriting any bytes there; count receives the
        /// tag's character count, 19, not the 20 bytes written.
        /// </summary>
        private void WriteLibraryTag(ref long count, ref long position)
		{
			LibraryStream.Position = 0;
			BinaryWriter binaryWriter = new BinaryWriter(LibraryStream);
			binaryWriter.Write(TCAD_LIB_TAG);
			binaryWriter.Flush();
			count = TCAD_LIB_TAG.Length;
			position = LibraryStream.Position;
		}

		/// <summary>
		/// Writes the name as a BinaryWriter string with its 7-bit encoded length prefix; count is
		/// the bytes written.
		/// </summary>
		private bool WriteCombineShapeName(string combineShapeName, long fromPosition, ref long count, ref long nowPosition)
		{
            bool Result = false;
            LibraryStream.Position = fromPosition;
            BinaryWriter binaryWriter = new BinaryWriter(LibraryStream);
            binaryWriter.Write(combineShapeName);
            binaryWriter.Flush();

            count = LibraryStream.Position - fromPosition;
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// A fixed 4-byte Int32, which lets InsertNewShape overwrite a placeholder in place without
        /// shifting later bytes.
        /// </summary>
        private bool WriteCombineShapeSize(int combineShapeSize, long fromPosition, ref long count, ref long nowPosition)
		{
            bool Result = false;

            LibraryStream.Position = fromPosition;
            BinaryWriter binaryWriter = new BinaryWriter(LibraryStream);
            binaryWriter.Write(combineShapeSize);
            binaryWriter.Flush();

            count = 4;
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        private bool WriteWidthHeight(int baseWidth, int baseHeight, long fromPosition, ref long count, ref long nowPosition)
		{
            bool Result = false;

            LibraryStream.Position = fromPosition;
            BinaryWriter binaryWriter = new BinaryWriter(LibraryStream);
            binaryWriter.Write(baseWidth);
            binaryWriter.Write(baseHeight);
            binaryWriter.Flush();

            count = 8;
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Writes an Int32 pair count, then each key and its value as BinaryWriter strings in
        /// GetKeyByNo order; count is the total bytes written.
        /// </summary>
        private bool WriteUserDataRecords(ref MyUserData userDataRecords, long fromPosition, ref long count, ref long nowPosition)
        {
            bool Result = false;

            LibraryStream.Position = fromPosition;
            BinaryWriter binaryWriter = new BinaryWriter(LibraryStream);

            int udCount = userDataRecords.GetCount();
            binaryWriter.Write(udCount);
            for (int i = 0; i < udCount; i++)
            {
                binaryWriter.Write(userDataRecords.GetKeyByNo(i));
                binaryWriter.Write(userDataRecords.GetValueByKey(userDataRecords.GetKeyByNo(i)));
            }
            count = LibraryStream.Position - fromPosition;
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Writes a shape count and, for every shape including link points, its ToString() text
        /// followed by the shape's own SaveToStream data. Coordinates are normalised against the
        /// bounding rectangle of the non-link shapes, so stored values run from 0 to 1 across it.
        /// Each shape's points are restored after saving, so callers get their shapes back
        /// unchanged apart from Name, which is cleared. Writing starts at nowPosition, which
        /// InsertNewShape sets equal to fromPosition.
        /// </summary>
        private bool WriteShapes(MyShape[] lstShape, int baseWidth, int baseHeight, long fromPosition, ref long count, ref long nowPosition)
        {
            bool Result = false;
            int i, ii;

            MyShape[] newShape = new MyShape[0];

            for (i = 0; i < lstShape.Length; i++)
            {
                if (!(lstShape[i] is MyLinkPoint))
                {
                    newShape = (MyShape[])(MyLibrary.Redim(newShape, newShape.Length + 1));
                    newShape[newShape.Length - 1] = lstShape[i];
                }
            }

            Rectangle rect = myCAD.GetShapesRectangle(newShape);
            newShape = (MyShape[])(MyLibrary.Redim(newShape, 0));

            // The incoming baseWidth and baseHeight are replaced by the rectangle's size;
            // WriteWidthHeight has already stored the caller's values.
            baseWidth = rect.Width;
            baseHeight = rect.Height;

            int shapeCount = lstShape.Length;

            LibraryStream.Position = nowPosition;
            BinaryWriter binaryWriter = new BinaryWriter(LibraryStream);
            binaryWriter.Write(shapeCount);
            count = 4;

            if (shapeCount > 0)
            {
                for (i = 0; i < shapeCount; i++)
                {
                    binaryWriter.Write(lstShape[i].ToString());
                    count = count + lstShape[i].ToString().Length + 1;

                    long tmpPosition = LibraryStream.Position;
                    lstShape[i].Name = "";

                    // A zero-size rectangle would make the divisors 0, so 1 is used instead.
                    if (baseWidth == 0)
                        baseWidth = 1;
                    if (baseHeight == 0)
                        baseHeight = 1;

                    for (ii = 0; ii < lstShape[i].GetPointsCount(); ii++)
                    {
                        // Example: with rect.Left 10 and width 50, X 35 becomes (35 - 10)/50 =
                        // 0.5; the loop after saving turns it back into 0.5 * 50 + 10 = 35.
                        lstShape[i].ThePoints[ii].X = (lstShape[i].ThePoints[ii].X - rect.Left) / baseWidth;
                        lstShape[i].ThePoints[ii].Y = (lstShape[i].ThePoints[ii].Y - rect.Top) / baseHeight;
                    }
                    lstShape[i].TextOutPoint.X = (lstShape[i].TextOutPoint.X - rect.Left) / baseWidth;
                    lstShape[i].TextOutPoint.Y = (lstShape[i].TextOutPoint.Y - rect.Top) / baseHeight;

                    lstShape[i].SaveToStream(LibraryStream);

                    for (ii = 0; ii < lstShape[i].GetPointsCount(); ii++)
                    {
                        lstShape[i].ThePoints[ii].X = lstShape[i].ThePoints[ii].X * baseWidth + rect.Left;
                        lstShape[i].ThePoints[ii].Y = lstShape[i].ThePoints[ii].Y * baseHeight + rect.Top;
                    }
                    lstShape[i].TextOutPoint.X = lstShape[i].TextOutPoint.X * baseWidth + rect.Left;
                    lstShape[i].TextOutPoint.Y = lstShape[i].TextOutPoint.Y * baseHeight + rect.Top;

                    long endPosition = LibraryStream.Position;
                    count = count + endPosition - tmpPosition;
                }
            }
            nowPosition = LibraryStream.Position;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Writes a complete record at fromPosition, pushing any bytes from there onward to after
        /// it. The tail is cut out of the stream first, so the new record is written at the end of
        /// what remains, and then the tail is appended. The size field is written as 0 and filled
        /// in once the later sections have reported their lengths.
        /// </summary>
        private void InsertNewShape(long fromPosition, string combineShapeName, MyShape[] lstShape, MyUserData myUserData, int baseWidth, int baseHeight)
        {
            bool needInsert = false;
            byte[] tailBytes = new byte[0];
            LibraryStream.Position = 0;
            BinaryReader binaryReader = new BinaryReader(LibraryStream);

            long writtenCount = 0;
            long nowPosition = 0;

            long insertPosition;

            int iSize;
            long widthHeightCount = 0;
            long userDataCount = 0;
            long shapesCount = 0;

            // Skipped when appending at the stream end, where there is no tail to move.
            if (fromPosition < LibraryStream.Length - 1)
            {
                needInsert = true;
                tailBytes = (byte[])(MyLibrary.Redim(tailBytes, LibraryStream.Length - fromPosition));
                LibraryStream.Position = fromPosition;
                binaryReader.Read(tailBytes, 0, tailBytes.Length);
                LibraryStream.SetLength(fromPosition);
                LibraryStream.Position = 0;
            }

            // The name's byte count goes to writtenCount, and nowPosition receives the
            // stream position after the name. Each following writer starts from that running
            // position.
            WriteCombineShapeName(combineShapeName, fromPosition, ref writtenCount, ref nowPosition);

            iSize = 0;
            insertPosition = nowPosition;
            WriteCombineShapeSize(iSize, nowPosition, ref writtenCount, ref nowPosition);
            WriteWidthHeight(baseWidth, baseHeight, nowPosition, ref widthHeightCount, ref nowPosition);
            WriteUserDataRecords(ref myUserData, nowPosition, ref userDataCount, ref nowPosition);
            WriteShapes(lstShape, baseWidth, baseHeight, nowPosition, ref shapesCount, ref nowPosition);

            LibraryStream.Position = insertPosition;
            // Example: 8 bytes for width and height, 4 for an empty user-data count and 4 for zero
            // shapes give a stored size of 16.
            iSize = Convert.ToInt32(widthHeightCount + userDataCount + shapesCount);
            // Overwrites the 4-byte placeholder; the later bytes don't move because the field
            // width is fixed.
            WriteCombineShapeSize(iSize, insertPosition, ref writtenCount, ref nowPosition);

            if (needInsert)
            {
                // Moves back to the end, since rewriting the size left the position inside the
                // record.
                LibraryStream.Position = LibraryStream.Length;
                LibraryStream.Write(tailBytes, 0, tailBytes.Length);
            }
        }


    }
}
