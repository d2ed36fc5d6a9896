/*
 * Pastes clipboard shapes, undoes the newest undo step, renders and prints the page, records undo
 * steps, and reads and writes drawing settings for a MyCAD drawing. Shapes live in MyShapes, and a
 * shape's ShapeNo is used as its index there. Parent, child and link relations are stored as those
 * numbers, so every copy or restore builds an old-to-new number table before calling AddShape.
 * Undo entries in UndoRedoShapes are grouped by SavedUndoRedoId, with ids rising toward the end of
 * the array. PushtoUndoRedoShapeList appends a step, and PopfromUndoRedoShapeList reverses and
 * removes the last one. Preview and Print swap _Zoom for their own scale and put it back
 * afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Linq;
using System.Drawing.Printing;
using System.Threading;

using System.Net.NetworkInformation;
using System.Management;

namespace Pelvivel.UltraGraphics
{
    #region custom classes

    public partial class MyCAD: Control
	{

		#region public methods

		/// <summary>
		/// Clones every shape in MemShapes into the drawing, shifted 4 units right and down, and
		/// numbers the clones after the shapes already present. Their relation numbers are remapped
		/// to the new numbers. The clones with no parent are recorded as one ACT_ADD undo step and
		/// become the working shapes.
		/// </summary>
		public void Paste()
		{
			MyShape[] lCopiedShapes = new MyShape[0];
			MyShape lShp;
			int lShapeNo, i, j;
			int[] lShapeNos = new int[0],
				lNewShapeNos = new int[0];
	
			// Clears the working set first, so afterwards it holds only the pasted top-level
			// shapes.
			RemoveAllWorkingShapes();
			lCopiedShapes = (MyShape[])Redim(lCopiedShapes, 0);
			i = 0;
			// This first pass changes the shapes in MemShapes themselves, trimming relations that
			// point outside the copied set before any clone is made.
			while (i < MemShapes.Length)
			{
				if (MemShapes[i].HasLinkShapes())
				{
					// The loop runs backward because RemoveLinklineShape shifts later entries
					// left, and the indices still to be visited stay valid that way.
					for (j = MemShapes[i].LinkShapesNo.Length - 1; j >= 0; j--)
					{
						// Entries in a copied shape's link list that point to a shape that was not
						// copied are removed before cloning.
						if (!IsInMem(MemShapes[i].LinkShapesNo[j]))
						{ RemoveLinklineShape(MemShapes[i], MemShapes[i].LinkShapesNo[j]); }
					}
				}

				// A StartSpNo or EndSpNo of -1 means that end has no shape, so only set ends are
				// checked against the copied set.
				if (MemShapes[i] is MyLinkLine)
				{
					MyLinkLine tempLL = MemShapes[i] as MyLinkLine;
					if (tempLL.StartSpNo > -1) 
					{
						if (!IsInMem(tempLL.StartSpNo))
						{ tempLL.RemoveSrcLink(); }
					}
					if (tempLL.EndSpNo > -1)
					{
						if (!IsInMem(tempLL.EndSpNo))
						{ tempLL.RemoveDestLink(); }
					}

				}

				i++;
			}
			
			// Builds parallel old and new number tables. With 5 shapes in the drawing and
			// MemShapes holding ShapeNo 2 and 7, the new numbers are 5 and 6.
			i = MemShapes.Length;
			lShapeNos = (int[])Redim(lShapeNos, i);
			lNewShapeNos = (int[])Redim(lNewShapeNos, i);
			lShapeNo = GetShapesCount();
			i = 0;

			while (i < MemShapes.Length)
			{
				lShapeNos[i] = MemShapes[i].ShapeNo;
				lNewShapeNos[i] = lShapeNo;
				lShapeNo++;
				i++;
			}

			i = 0;

			while (i < MemShapes.Length)
			{
				// ToString names the shape's type, so CreateShapeByName returns a fresh shape of
				// that type, and Assign copies the source into it. Each clone also gets a new
				// ShapeId from NextShapeId.
				lShp = CreateShapeByName(MemShapes[i].ToString());
				lShp.Assign(MemShapes[i]);
				OffsetAllPoints(lShp, 4F, 4F);
				lShp.ShapeId = NextShapeId;

				
				// The number lookups are linear scans of lShapeNos. A relation whose old number is
				// not in the table keeps that old number.
				if (lShp.HasParentShape())
				{
					j = 0;
					while (j < lShapeNos.Length)
					{
						if (lShapeNos[j] == lShp.ParentShapeNo)
							lShp.ParentShapeNo = lNewShapeNos[j];

						j++;
					}
				}

				if (lShp.HasChildShapes())
				{
					for (int k = 0; k < lShp.ChildShapesNo.Length; k++)
					{
						j = 0;
						while (j < lShapeNos.Length)
						{
							if (lShapeNos[j] == lShp.ChildShapesNo[k])
								lShp.ChildShapesNo[k] = lNewShapeNos[j];

							j++;
						}
					}
				}

				if (lShp.HasLinkShapes())
				{
					for (int k = 0; k < lShp.LinkShapesNo.Length; k++)
					{
						j = 0;
						while (j < lShapeNos.Length)
						{
							if (lShapeNos[j] == lShp.LinkShapesNo[k])
								lShp.LinkShapesNo[k] = lNewShapeNos[j];

							j++;
						}
					}
				}

				// Link-line endpoints are remapped with GetNewNoByOldNo. Ends left at -1 by the
				// first pass stay unlinked.
				if (lShp is MyLinkLine)
				{

					if ((lShp as MyLinkLine).StartSpNo > -1)
					{
						(lShp as MyLinkLine).StartSpNo = GetNewNoByOldNo((lShp as MyLinkLine).StartSpNo, lShapeNos, lNewShapeNos);
					}

					if ((lShp as MyLinkLine).EndSpNo > -1)
					{
						(lShp as MyLinkLine).EndSpNo = GetNewNoByOldNo((lShp as MyLinkLine).EndSpNo, lShapeNos, lNewShapeNos);
					}

				}

				// Clone i gets the current count as its ShapeNo. This matches lNewShapeNos[i] only
				// while each AddShape raises GetShapesCount by exactly one.
				lShp.ShapeNo = GetShapesCount();
				AddShape(lShp, false, false);

				if (ShapeAdded != null)
				{
					// The event receives the count taken after the clone was added.
					ShapeAddedEventArgs eAdded = new ShapeAddedEventArgs(lShp, GetShapesCount());
					ShapeAdded(this, eAdded);
				}
				// Only clones without a parent are collected; children are not pushed or selected
				// on their own.
				if (!(lShp.HasParentShape()))
				{
					lCopiedShapes = (MyShape[])Redim(lCopiedShapes, lCopiedShapes.Length + 1);
					lCopiedShapes[lCopiedShapes.Length - 1] = lShp;
				}

				i++;
			}

			// No undo step is recorded when nothing top-level was pasted.
			if (lCopiedShapes.Length != 0)
				PushtoUndoRedoShapeList(lCopiedShapes, "ACT_ADD");
			i = 0;
			while (i < lCopiedShapes.Length)
			{
				AddWorkingShapes(lCopiedShapes[i]);
				i++;
			}
			
			lShapeNos = (int[])Redim(lShapeNos, 0);
			lNewShapeNos = (int[])Redim(lNewShapeNos, 0);
			

			Invalidate();
		}

		/// <summary>
		/// Undoes the most recent step by taking every trailing entry that shares the last
		/// SavedUndoRedoId and reversing each one by its action. It then disposes and removes those
		/// entries and returns the id below that step. It returns -1 when undo is off or the list
		/// is empty. For ids [0,0,1,1,1], ActionId is 1, Cnt is 3, the method returns 0, and the
		/// list is left as [0,0].
		/// </summary>
		public int PopfromUndoRedoShapeList()
		{
			bool lIsUngroup, lIsRestore;
			MyShape[] lShapes = new MyShape[0];
			int Cnt, ActionId, ShpNo, i, j;
			MyShape lShp;
			int[] lShapeNos = new int[0],
				lNewShapeNos = new int[0];

			MyShape lShape;
      
			int lRedoId = -1;
			if (_UndoRedoSize == 0) return lRedoId;
			if (UndoRedoShapes.Length == 0) return lRedoId;
			lIsUngroup = false;
			lIsRestore = false;
			lShapes = (MyShape[])Redim(lShapes, 0);
			Cnt = 0;

			RemoveAllWorkingShapes();
			ActionId = UndoRedoShapes[UndoRedoShapes.Length - 1].SavedUndoRedoId;
			lRedoId = ActionId - 1;

			// The walk runs backward and stops at the first entry with a different id, so only the
			// newest step is touched.
			for (i = UndoRedoShapes.Length - 1; i >= 0; i--)
			{
				if (UndoRedoShapes[i].SavedUndoRedoId != ActionId) break;
				lShape = UndoRedoShapes[i].SavedShape;
				ShpNo = lShape.ShapeNo;
				Cnt += 1;
				// Each action is answered by its opposite. Adds are deleted, changes are copied
				// back, groups are ungrouped, and z-order moves are inverted. Deletes and ungroups
				// are only collected here and handled after the loop.
				if (UndoRedoShapes[i].SavedAction == "ACT_ADD")
				{
					DeleteShapeById(UndoRedoShapes[i].SavedShape.ShapeId, false);
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_DELETE")
				{
					lShapes = (MyShape[])Redim(lShapes, lShapes.Length + 1);
					lShapes[lShapes.Length - 1] = lShape;
					lIsRestore = true;
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_CHANGE")
				{
					// A change is skipped when the slot now holds a different shape. Cnt was
					// already counted, so that entry is still removed below.
					if (MyShapes[ShpNo].ShapeId != lShape.ShapeId) continue;
					MyShapes[ShpNo].AssignWithoutRelation(lShape);
					ChangeLinkShapes(MyShapes[ShpNo]);
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_GROUP")
				{
					UngroupShape(MyShapes[ShpNo], false);
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_UNGROUP")
				{
					lShapes = (MyShape[])Redim(lShapes, lShapes.Length + 1);
					lShapes[lShapes.Length - 1] = lShape;
					lIsUngroup = true;
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_SENDTOBACK")
				{
					BringToFront(MyShapes[ShpNo], false);
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_SENDTOBACKBYSTEP")
				{
					BringToFrontByStep(MyShapes[ShpNo], false);
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_BRINGTOFRONT")
				{
					SendToBack(MyShapes[ShpNo], false);
				}

				if (UndoRedoShapes[i].SavedAction == "ACT_BRINGTOFRONTBYSTEP")
				{
					SendToBackByStep(MyShapes[ShpNo], false);
				}

			}

			// All collected children are regrouped in one call so they form a single group again.
			if (lIsUngroup)
			{
				GroupShapes(lShapes, false);
			}

			if (lIsRestore)
			{
				#region 1. check relation shapes then remove from shape's link
				for (i = 0; i < lShapes.Length; i++)
				{
					if (lShapes[i].HasLinkShapes())
					{
						for (j = 0; j < lShapes[i].LinkShapesNo.Length; j++)
						{
							if (!IsInMem(lShapes[i].LinkShapesNo[j]))
								RemoveLinklineShape(lShapes[i], lShapes[i].LinkShapesNo[j]);
						}
					}

					// Restored link lines lose both endpoints unconditionally, whatever shapes
					// they joined.
					if (lShapes[i] is MyLinkLine)
					{
						MyLinkLine myLink = (MyLinkLine)lShapes[i];
						myLink.RemoveSrcLink();
						myLink.RemoveDestLink();
						
					}
				}
				#endregion

				#region 2. map old shape numbers to new shape numbers
				// Restored shapes are numbered after the current shapes. With 10 shapes and two
				// restored, the new numbers are 10 and 11.
				i = lShapes.Length;
				lShapeNos = (int[])Redim(lShapeNos, i);
				lNewShapeNos = (int[])Redim(lNewShapeNos, i);
				for (i = 0; i < lShapes.Length; i++)
				{
					lShapeNos[i] = lShapes[i].ShapeNo;
					lNewShapeNos[i] = GetShapesCount() + i;
				}
				#endregion

				i = 0;
				while (i < lShapes.Length)
				{
					lShp = CreateShapeByName(lShapes[i].ToString());
					lShp.Assign(lShapes[i]);

					if (lShp.HasParentShape())
						lShp.ParentShapeNo = GetNewNoByOldNo(lShp.ParentShapeNo, lShapeNos, lNewShapeNos);

					if (lShp.HasChildShapes())
					{
						for (j = 0; j < lShp.ChildShapesNo.Length; j++)
						{
							lShp.ChildShapesNo[j] = GetNewNoByOldNo(lShp.ChildShapesNo[j], lShapeNos, lNewShapeNos);
						}
					}

					// Restored shapes come back with empty link lists and unset link-line ends, so
					// no links are rebuilt by undo.
					if (lShp.HasLinkShapes())
					{
						lShp.LinkShapesNo = (int[])Redim(lShp.LinkShapesNo, 0);
					}

					if (lShp is MyLinkLine)
					{
						(lShp as MyLinkLine).StartSpNo = -1;
						(lShp as MyLinkLine).EndSpNo = -1;
					}

					lShp.ShapeNo = GetShapesCount();
					AddShape(lShp, false, true);
					i++;
				}
			}

			// Cnt is exactly the number of trailing entries visited above, so only that step's
			// entries are disposed and cut from the end.
			for (i = 0; i < Cnt; i++)
			{
				UndoRedoShapes[UndoRedoShapes.Length - 1].SavedShape.Dispose();
				UndoRedoShapes = (MySavedShape[])Redim(UndoRedoShapes, UndoRedoShapes.Length - 1);
			}
			lShapes = (MyShape[])Redim(lShapes, 0);
			// The control is repainted only when a step was actually undone.
			if (Cnt > 0)
				Invalidate();
			return lRedoId;
		}

		/// <summary>
		/// Renders the page into a new bitmap at previewZoom and swaps _Zoom while drawing so the
		/// draw helpers use that scale. The size is page size times DPI over 25.4 times zoom. For
		/// example, 210 × 96 / 25.4 × 1 ≈ 793.7, which rounds to 794 pixels.
		/// </summary>
		public void Preview(int[] lstLayer, ref Bitmap previewBitmap, double previewZoom)
		{
			double originalZoom = this._Zoom;
			this._Zoom = previewZoom;

			previewBitmap = new Bitmap(Convert.ToInt32(this._Zoom * this._PageWidth * g.DpiX / 25.4), Convert.ToInt32(this._Zoom * this._PageHeight * g.DpiY / 25.4));
			Graphics previewGraphic = Graphics.FromImage(previewBitmap);
			// Background, background image, border and header/footer are drawn first, so shapes
			// paint over them.
			DrawBackground(previewGraphic);
			DrawBackgroundBitmap(previewGraphic, 0, 0);
			DrawBorder(previewGraphic);
			DrawHeadFoot(previewGraphic);

			if (GetShapesCount() > 0)
			{
				//draw from first
				if (lstLayer.Length != 0)
				{
					for (int i = 0; i < GetShapesCount(); i++)
					{
						for(int j=0; j < lstLayer.Length; j++)
						{
							if (MyShapes[i].LayerId == lstLayer[j])
							{
								if (MyShapes[i].Visible == true && !MyShapes[i].HasParentShape())
								{
									MyShapes[i].Draw(previewGraphic);
									if (MyShapes[i].HasChildShapes())
									{
										for (int j2 = 0; j2 < MyShapes[i].ChildShapesNo.Length; j2++)
											MyShapes[MyShapes[i].ChildShapesNo[j2]].Draw(previewGraphic);
									}

									DrawShapeLink(previewGraphic, MyShapes[i]);
								}
							}

						}
					}
				}
				else
				{
					for (int i = 0; i < GetShapesCount(); i++)
					{
						if (MyShapes[i].Visible == true && !MyShapes[i].HasParentShape())
						{
							MyShapes[i].Draw(previewGraphic);
							if (MyShapes[i].HasChildShapes())
							{
								for (int j2 = 0; j2 < MyShapes[i].ChildShapesNo.Length; j2++)
									MyShapes[MyShapes[i].ChildShapesNo[j2]].Draw(previewGraphic);
							}
							DrawShapeLink(previewGraphic, MyShapes[i]);

						}
					}
				}

			}
			// The original zoom is restored only after all drawing is done.
			previewGraphic.Dispose();
			this._Zoom = originalZoom;
		}
		

		/// <summary>
		/// Shows a print preview for the page, landscape when PageOrientation says so, at
		/// previewZoom. The dialog is modal, so printing happens inside ShowDialog.
		/// </summary>
		public void Print(int[] lstLayer, double previewZoom)
		{
			double originalZoom = this._Zoom;
			try
			{
				// printLayer is the layer filter read by the pd_PrintPage handler while pages are
				// rendered.
				printLayer = lstLayer;

				this._Zoom = previewZoom;


				PrintDocument pd = new PrintDocument();
				pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
				PageSettings pageSettings = new PageSettings();
				if (this.PageOrientation == MyPageOrientation.Landscape)
					pageSettings.Landscape = true;
				pd.DefaultPageSettings = pageSettings;

				PrintPreviewDialog ppvw = new PrintPreviewDialog();
				ppvw.Document = pd;
				ppvw.ShowDialog();
				ppvw.Dispose();
				pd.Dispose();

				// The dialog is modal, so the zoom is restored only after printing or preview
				// ends. An exception restores it in the catch below.
				this._Zoom = originalZoom;
			}
			catch (Exception er)
			{
				// Errors are reported in a message box rather than passed to the caller.
				this._Zoom = originalZoom;
				MessageBox.Show(er.Message);
			}

		}
      

		/// <summary>
		/// Appends shapes as a new undo step whose id is one above the last id, or 0 for an empty
		/// list. When the last id already equals _UndoRedoSize − 1, the oldest step is dropped
		/// first and the remaining ids shift down by one. Action strings must match the ones
		/// PopfromUndoRedoShapeList tests; any other string records nothing.
		/// </summary>
		public void PushtoUndoRedoShapeList(MyShape[] lShapes, string action)
		{
			if (_UndoRedoSize == 0) return;
			int lRedoId;
			if (UndoRedoShapes.Length == 0)
				lRedoId = -1;
			else
				lRedoId = UndoRedoShapes[UndoRedoShapes.Length - 1].SavedUndoRedoId;
			int startId = -1;
			int startTableId = -1;
			int tmpId = -1;
			int i;

			// tmpId ends as the index of the last entry with the oldest id. For ids [0,1,1,2] with
			// size 3, that is index 0, so dropCount is 1. Later entries are moved left over the
			// block, and the array is shortened by dropCount.
			if (lRedoId == _UndoRedoSize - 1)
			{
				startId = UndoRedoShapes[0].SavedUndoRedoId;
				startTableId = 0;
				for (i = 0; i < UndoRedoShapes.Length; i++)
				{
					if (UndoRedoShapes[i].SavedUndoRedoId == startId)
						tmpId = i;
				}

				int dropCount = tmpId - startTableId + 1;

				i = UndoRedoShapes.Length - 1;
				for (int j = 0; j < dropCount; j++)
				{
					startId = tmpId;
					while (startId < i + 1)
					{
						if (startId > 0)
							UndoRedoShapes[startId - 1] = UndoRedoShapes[startId];

						UndoRedoShapes[startId].SavedUndoRedoId = -1;
						startId++;
					}
					i--;
					tmpId--;
				}
				UndoRedoShapes = (MySavedShape[])Redim(UndoRedoShapes, UndoRedoShapes.Length - dropCount);

				// Every kept entry's id is lowered by one so the ids again start at the bottom and
				// the new step fits within the size.
				for (i = 0; i < UndoRedoShapes.Length; i++)
				{
					UndoRedoShapes[i].SavedUndoRedoId = UndoRedoShapes[i].SavedUndoRedoId - 1;
				}
			}

			if (UndoRedoShapes.Length == 0)
				lRedoId = -1;
			else
				lRedoId = UndoRedoShapes[UndoRedoShapes.Length - 1].SavedUndoRedoId;
			lRedoId = lRedoId + 1;

			// Deletes and changes store each shape with its children, and adds store each shape.
			// Both loops run from the last shape to the first. The other actions use only
			// lShapes[0], so they need a non-empty array.
			if (action == "ACT_DELETE" || action == "ACT_CHANGE")
			{
				for (i = lShapes.Length - 1; i >= 0; i--)
				{
					PushShapeWithChildShapes(lRedoId, lShapes[i], action);
				}
			}

			if (action == "ACT_ADD")
			{
				for (i = lShapes.Length - 1; i >= 0; i--)
				{
					AddShapeToUndoRedo(lRedoId, lShapes[i], action);
				}
			}

			if (action == "ACT_GROUP")
			{
				AddShapeToUndoRedo(lRedoId, lShapes[0], action);
			}

			if (action == "ACT_UNGROUP")
			{
				PushChildShapesOnly(lRedoId, lShapes[0], action);
			}

			if (action == "ACT_BRINGTOFRONT")
			{
				AddShapeToUndoRedo(lRedoId, lShapes[0], action);
			}

			if (action == "ACT_BRINGTOFRONTBYSTEP")
			{
				AddShapeToUndoRedo(lRedoId, lShapes[0], action);
			}

			if (action == "ACT_SENDTOBACK")
			{
				AddShapeToUndoRedo(lRedoId, lShapes[0], action);
			}

			if (action == "ACT_SENDTOBACKBYSTEP")
			{
				AddShapeToUndoRedo(lRedoId, lShapes[0], action);
			}

		}

		/// <summary>
		/// Reads an 8-byte length and then that many image bytes into memory, and builds the bitmap
		/// from them. A length of zero or less reads nothing more and leaves bitmap unchanged. A
		/// length above int.MaxValue makes Convert.ToInt32 throw.
		/// </summary>
		public void ReadBitmap(Stream fileStream, ref Bitmap bitmap)
		{
			BinaryReader br = new BinaryReader(fileStream);
			int imageLength = Convert.ToInt32(br.ReadInt64());
			if (imageLength > 0)
			{
				MemoryStream tempStream = new MemoryStream();
				byte[] buffer = new byte[81920];
				int remaining = imageLength;
				// Reads in chunks of up to 81920 bytes until the length is met. It stops early at
				// the end of the stream, and the bitmap is then built from the bytes read so far.
				while (remaining > 0)
				{
					int n = br.Read(buffer, 0, Math.Min(buffer.Length, remaining));
					if (n <= 0)
						break;
					tempStream.Write(buffer, 0, n);
					remaining -= n;
				}
				tempStream.Position = 0;
				// The memory stream stays open because a GDI+ Bitmap needs its source stream for
				// the bitmap's lifetime.
				bitmap = new Bitmap(tempStream);
			}
		}

		/// <summary>
		/// Removes one occurrence of aShapeNo from the link list, the last one found, by shifting
		/// later entries left and shrinking by one. Removing 5 from [3,5,8] gives [3,8,8] and then
		/// [3,8]. If the number is absent, the list is unchanged.
		/// </summary>
		public void RemoveLinklineShape(MyShape aShape, int aShapeNo)
		{
			int i;
			int lIndx = -1;

			for (i = 0; i < aShape.LinkShapesNo.Length; i++)
				if (aShape.LinkShapesNo[i] == aShapeNo)
					lIndx = i;

			if (lIndx > -1)
			{
				for (i = lIndx; i < aShape.LinkShapesNo.Length - 1; i++)
				{
					aShape.LinkShapesNo[i] = aShape.LinkShapesNo[i + 1];
				}

				if (aShape.LinkShapesNo.Length != 0)
					aShape.LinkShapesNo = (int[])Redim(aShape.LinkShapesNo, aShape.LinkShapesNo.Length - 1);
			}
		}
		/// <summary>
		/// Rotates a shape about cPoint and then recurses into its children. A locked shape keeps
		/// its own values, but its children are still visited and each checks its own Lock.
		/// </summary>
		public void RotateChangeValueforShapes(MyShape aShape, PointF cPoint, float aAngle)
		{
			if (!aShape.Lock)
				aShape.RotateChangeValueByAngle(cPoint, aAngle);

			if (aShape.HasChildShapes())
			{
				for (int j = 0; j < aShape.ChildShapesNo.Length; j++)
					RotateChangeValueforShapes(MyShapes[aShape.ChildShapesNo[j]], cPoint, aAngle);
			}
		}

		/// <summary>
		/// Formats as "#rrggbb" in lowercase hex and drops alpha. Each channel is padded to two
		/// digits, so R = 10 gives "a" and then "0a".
		/// </summary>
		public string GetBackgroundColor()
		{
			string result = "";

			string red = Convert.ToString(this.BackgroundColor.R, 16);
			if (red.Length < 2)
				red = "0" + red;

			string green = Convert.ToString(this.BackgroundColor.G, 16);
			if (green.Length < 2)
				green = "0" + green;
			string blue = Convert.ToString(this.BackgroundColor.B, 16);
			if (blue.Length < 2)
				blue = "0" + blue;
			result = "#" + red + green + blue;
			return result;

		}

		/// <summary>
		/// Reads hex pairs at positions 1, 3 and 5 without checking the first character. "#0a80ff"
		/// gives 10, 128, 255 with full alpha. Shorter text throws ArgumentOutOfRangeException, and
		/// non-hex text throws FormatException.
		/// </summary>
		public void SetBackgroundColor(string backgroundColor)
		{
			int R = Convert.ToInt32(backgroundColor.Substring(1, 2), 16);
			int G = Convert.ToInt32(backgroundColor.Substring(3, 2), 16);
			int B = Convert.ToInt32(backgroundColor.Substring(5, 2), 16);

			this.BackgroundColor = Color.FromArgb(R, G, B);
		}

		/// <summary>
		/// Brush must be a SolidBrush, otherwise the cast throws InvalidCastException.
		/// </summary>
		public string GetBrushColor()
		{
			string result = "";

			string red = Convert.ToString(((SolidBrush)this.Brush).Color.R, 16);
			if (red.Length < 2)
				red = "0" + red;

			string green = Convert.ToString(((SolidBrush)this.Brush).Color.G, 16);
			if (green.Length < 2)
				green = "0" + green;
			string blue = Convert.ToString(((SolidBrush)this.Brush).Color.B, 16);
			if (blue.Length < 2)
				blue = "0" + blue;
			result = "#" + red + green + blue;
			return result;
		}

		/// <summary>
		/// Changes the color of the existing brush in place rather than creating a new brush.
		/// </summary>
		public void SetBrushColor(string brushColor)
		{
			int R = Convert.ToInt32(brushColor.Substring(1, 2), 16);
			int G = Convert.ToInt32(brushColor.Substring(3, 2), 16);
			int B = Convert.ToInt32(brushColor.Substring(5, 2), 16);

			((SolidBrush)this.Brush).Color = Color.FromArgb(R, G, B);
		}

		public string GetFontName()
		{
			return this.Font.Name;
		}
		/// <summary>
		/// Builds a new Font with the given name and keeps the current size and style.
		/// </summary>
		public void SetFontName(string name)
		{
			this.Font = new Font(name, this.Font.Size, this.Font.Style);
		}

		public bool GetFontStrikeout()
		{
			return this.Font.Strikeout;
		}

		/// <summary>
		/// Adds or clears only the strikeout flag and keeps the other style bits. A new Font is
		/// built in both branches.
		/// </summary>
		public void SetFontStrikeout(bool strikeout)
		{
			FontStyle tmpFontStyle = this.Font.Style;
			if (strikeout == true)
			{
				tmpFontStyle = tmpFontStyle | FontStyle.Strikeout;
				this.Font = new Font(this.Font, tmpFontStyle);
			}
			else
			{
				if (tmpFontStyle.ToString().IndexOf("Strikeout") > -1)
					tmpFontStyle = tmpFontStyle & ~FontStyle.Strikeout;
				this.Font = new Font(this.Font, tmpFontStyle);
			}
		}

		public bool GetFontUnderline()
		{
			return this.Font.Underline;
		}

		/// <summary>
		/// Same pattern as strikeout, applied to the underline flag.
		/// </summary>
		public void SetFontUnderline(bool underline)
		{
			FontStyle tmpFontStyle = this.Font.Style;
			if (underline == true)
			{
				tmpFontStyle = tmpFontStyle | FontStyle.Underline;
				this.Font = new Font(this.Font, tmpFontStyle);
			}
			else
			{
				if (tmpFontStyle.ToString().IndexOf("Underline") > -1)
					tmpFontStyle = tmpFontStyle & ~FontStyle.Underline;

				this.Font = new Font(this.Font, tmpFontStyle);
			}
		}

		/// <summary>
		/// 0: Regular,  1: Bold, 2: Italic, 3: BoldItalic
		/// </summary>
		public byte GetFontStyle()
		{
			// The checks run in order and later ones override earlier ones, so "Bold, Italic"
			// gives 3. Underline and strikeout do not affect the code.
			byte lFontStyle = 0;

			string lFontStyleStr = this.Font.Style.ToString();
			if (lFontStyleStr.IndexOf("Regular") > -1)
			{
				lFontStyle = 0;
			}

			if (lFontStyleStr.IndexOf("Bold") > -1)
			{
				lFontStyle = 1;
			}
			if (lFontStyleStr.IndexOf("Italic") > -1)
			{
				lFontStyle = 2;
			}
			if (lFontStyleStr.IndexOf("Bold") > -1 && lFontStyleStr.IndexOf("Italic") > -1)
			{
				lFontStyle = 3;
			}
			return lFontStyle;
		}

		/// <summary>
		/// 0: Regular,  1: Bold, 2: Italic, 3: BoldItalic
		/// </summary>
		public void SetFontStyle(byte fontStyle)
		{
			// Each code replaces the style, dropping underline and strikeout. Other values do
			// nothing.
			switch (fontStyle)
			{
				case 0:
					this.Font = new Font(this.Font.FontFamily, Font.Size, FontStyle.Regular);
					break;
				case 1:
					this.Font = new Font(this.Font.FontFamily, Font.Size, FontStyle.Bold);
					break;
				case 2:
					this.Font = new Font(this.Font.FontFamily, Font.Size, FontStyle.Italic);
					break;
				case 3:
					this.Font = new Font(this.Font.FontFamily, Font.Size, FontStyle.Bold | FontStyle.Italic);
					break;

			}

		}



		/// <summary>
		/// Keeps the current font name and style and changes only the size.
		/// </summary>
		public void SetFontSize(float fontSize)
		{
			this.Font = new Font(this.Font.Name, fontSize, this.Font.Style);
		}

		public float GetFontSize()
		{
			return this.Font.Size;
		}

		public string GetGridColor()
		{
			string result = "";

			string red = Convert.ToString(this.GridColor.R, 16);
			if (red.Length < 2)
				red = "0" + red;

			string green = Convert.ToString(this.GridColor.G, 16);
			if (green.Length < 2)
				green = "0" + green;
			string blue = Convert.ToString(this.GridColor.B, 16);
			if (blue.Length < 2)
				blue = "0" + blue;
			result = "#" + red + green + blue;
			return result;
		}

		public void SetGridColor(string gridColor)
		{
			int R = Convert.ToInt32(gridColor.Substring(1, 2), 16);
			int G = Convert.ToInt32(gridColor.Substring(3, 2), 16);
			int B = Convert.ToInt32(gridColor.Substring(5, 2), 16);

			this.GridColor = Color.FromArgb(R, G, B);
		}

		public string GetHotColor()
		{
			string result = "";

			string red = Convert.ToString(this.HotColor.R, 16);
			if (red.Length < 2)
				red = "0" + red;

			string green = Convert.ToString(this.HotColor.G, 16);
			if (green.Length < 2)
				green = "0" + green;
			string blue = Convert.ToString(this.HotColor.B, 16);
			if (blue.Length < 2)
				blue = "0" + blue;
			result = "#" + red + green + blue;
			return result;
		}

		public void SetHotColor(string hotColor)
		{
			int R = Convert.ToInt32(hotColor.Substring(1, 2), 16);
			int G = Convert.ToInt32(hotColor.Substring(3, 2), 16);
			int B = Convert.ToInt32(hotColor.Substring(5, 2), 16);

			this.HotColor = Color.FromArgb(R, G, B);
		}

		public string GetPenColor()
		{
			string result = "";

			string red = Convert.ToString(this.Pen.Color.R, 16);
			if (red.Length < 2)
				red = "0" + red;

			string green = Convert.ToString(this.Pen.Color.G, 16);
			if (green.Length < 2)
				green = "0" + green;
			string blue = Convert.ToString(this.Pen.Color.B, 16);
			if (blue.Length < 2)
				blue = "0" + blue;
			result = "#" + red + green + blue;
			return result;
		}

		public void SetPenColor(string penColor)
		{
			int R = Convert.ToInt32(penColor.Substring(1, 2), 16);
			int G = Convert.ToInt32(penColor.Substring(3, 2), 16);
			int B = Convert.ToInt32(penColor.Substring(5, 2), 16);

			this.Pen.Color = Color.FromArgb(R, G, B);
		}
		public float GetPenWidth()
		{
			return this.Pen.Width;
		}
		public void SetPenWidth(float penWidth)
		{
			this.Pen.Width = penWidth;
		}
		/// <summary>
		/// Returns the numeric DashStyle value, and SetPenStyle casts a byte back to DashStyle
		/// without a range check.
		/// </summary>
		public byte GetPenStyle()
		{
			return Convert.ToByte(this.Pen.DashStyle);
		}
		public void SetPenStyle(byte x)
		{
			this.Pen.DashStyle = (DashStyle)x;
		}

		/// <summary>
		/// Writes the drawing as XML to a fixed folder on drive C, creating the folder if it is
		/// missing. The file is written only when SaveToDoc returns true. Directory errors are
		/// thrown because that code is outside the try. Save errors show two message boxes and
		/// return false.
		/// </summary>
		public bool SaveFile(string fileName)
		{
			bool ret = false;
			string FilesPath = @"C:\UltraGraphics\";

			if (!Directory.Exists(FilesPath))
				Directory.CreateDirectory(FilesPath);
			try
			{
				XmlDocument newXml = new XmlDocument();
				ret = this.SaveToDoc(newXml);
				if (ret == true)
					newXml.Save(FilesPath + fileName);
			}catch (System.Exception error)
			{
				ret = false;
				MessageBox.Show(error.Message);
				MessageBox.Show("Save to file failed!");
			}
			return ret;
		}

		#endregion
	}

	#endregion
}
