/*
 * Exports the drawing's shapes as a DXF ENTITIES section and saves the canvas through stream-based
 * writers. SaveToDXF walks MyShapes in order, picks an entity form for each shape by comparing its
 * ToString() with full type names, and appends group-code/value pairs as alternating strings to a
 * TStringList that is written out once at the end. Every Y coordinate is mirrored against the
 * control's Height. A single handle counter runs through all entities, vertices and SEQEND
 * markers. SaveToFile and SaveToVclFile open a fresh file, hand the stream to SaveToStream or
 * SaveToVclStream, and clear Global_Changed once that call returns.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using VCLClasses;

namespace Pelvivel.UltraGraphics
{
	public partial class MyCAD : Control
	{
		/// <summary>
		/// Each entity is written as code 0 with its type, code 5 with a handle and code 8 with the
		/// layer name from GetLayerNameById, then its coordinates with Z fixed at 0.0. The output
		/// holds only an ENTITIES section followed by ENDSEC and EOF, and shapes whose ToString()
		/// matches none of the names add nothing.
		/// </summary>
		public void SaveToDXF(string fileName)
		{
			// q is used only by the arc and MyPolyBezier branches, as a running handle for
			// vertices and SEQEND.
			int i, j, k, q;
			TStringList tStringList = new TStringList();
			double x1;
			double y1;
			double x2;
			double y2;
			double radiusX = 0;
			double radiusY = 0;
			double heightOrRadius = 0;
			double startAngle = 0;
			double endAngle = 0;
			double unitDivisor;
			byte orientationCase = 0;
			// Handles start at 20 and are written in decimal. Each entity, vertex and SEQEND takes
			// the next value, so handles are unique within one export and restart at 20 on every
			// call.
			k = 20;
			// unitDivisor stays 1, so coordinates and sizes stay in control units; every
			// coordinate and size passes through it, but angles do not.
			unitDivisor = 1;
			tStringList.Add("0");
			tStringList.Add("SECTION");
			tStringList.Add("2");
			tStringList.Add("ENTITIES");
			// GetShapesCount() is evaluated on every pass, and shapes are exported in list order.
			for (i = 0; i < GetShapesCount(); i++)
			{
				// Numbers below go through Convert.ToString with the invariant culture, so they
				// always use a '.' decimal point.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyText")
				{
					// A text with no lines but an Info becomes one TEXT entity whose height is the
					// vertical distance between points 3 and 0, as MyText draws Info only then.
					if ((MyShapes[i] as MyText).Lines.Length == 0 && (MyShapes[i] as MyText).Info != "")
					{
						x1 = MyShapes[i].ThePoints[3].X;
						// Mirroring against the control's Height turns the downward screen Y into
						// an upward drawing Y; with Height 400 and point Y 100 the written Y is
						// 300.
						y1 = Height - MyShapes[i].ThePoints[3].Y;
						heightOrRadius = Math.Abs(MyShapes[i].ThePoints[3].Y - MyShapes[i].ThePoints[0].Y);
						tStringList.Add("0");
						tStringList.Add("TEXT");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(y1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("40");
						tStringList.Add(Convert.ToString(heightOrRadius / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("50");
						// The shape's Angle is written unchanged as the text rotation, with no
						// unit conversion.
						tStringList.Add(Convert.ToString(MyShapes[i].Angle, CultureInfo.InvariantCulture));
						tStringList.Add("1");
						tStringList.Add((MyShapes[i] as MyText).Info);
					}
					else if ((MyShapes[i] as MyText).Lines.Length > 0)
					{
						// Each line's vertical step is the measured height of the first line, so
						// Lines must hold at least one entry here; a text with neither is left out.
						SizeF textWidthHeight = GetTextWidthHeight(g, (MyShapes[i] as MyText).Lines[0]);
						for (j = 0; j < (MyShapes[i] as MyText).Lines.Length; j++)
						{
							// Every line uses point 3's X, so all lines share one insertion X.
							x1 = MyShapes[i].ThePoints[3].X;
							// Each next line sits one measured line height lower, so the flipped Y
							// goes down by that height.
							y1 = Height - MyShapes[i].ThePoints[3].Y - textWidthHeight.Height * j;
							tStringList.Add("0");
							tStringList.Add("TEXT");
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(k));
							k++;
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(y1 / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("30");
							tStringList.Add("0.0");
							tStringList.Add("40");
							// Here the TEXT height is the absolute font height, while the line
							// spacing above uses the measured line height.
							tStringList.Add(Convert.ToString(Math.Abs(MyShapes[i].Font.Height) / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("50");
							tStringList.Add(Convert.ToString(MyShapes[i].Angle, CultureInfo.InvariantCulture));
							tStringList.Add("1");
							tStringList.Add((MyShapes[i] as MyText).Lines[j]);
						}
					}
				}
				// A line becomes one LINE entity: groups 10/20/30 hold point 0 and groups 11/21/31
				// hold point 1.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyLine")
				{
					x1 = (MyShapes[i] as MyLine).ThePoints[0].X;
					y1 = Height - (MyShapes[i] as MyLine).ThePoints[0].Y;
					x2 = (MyShapes[i] as MyLine).ThePoints[1].X;
					y2 = Height - (MyShapes[i] as MyLine).ThePoints[1].Y;
					tStringList.Add("0");
					tStringList.Add("LINE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString(y1 / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("11");
					tStringList.Add(Convert.ToString(x2 / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("21");
					tStringList.Add(Convert.ToString(y2 / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("31");
					tStringList.Add("0.0");
				}
				// These shapes are split into one LINE per pair of consecutive points, so n points
				// give n-1 entities with their own handles, and fewer than two points give none.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyLinkLine" || MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyPolyLine")
				{
					for (j = 0; j < MyShapes[i].GetPointsCount() - 1; j++)
					{
						x1 = MyShapes[i].ThePoints[j].X;
						y1 = Height - MyShapes[i].ThePoints[j].Y;
						x2 = MyShapes[i].ThePoints[j + 1].X;
						y2 = Height - MyShapes[i].ThePoints[j + 1].Y;
						tStringList.Add("0");
						tStringList.Add("LINE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(y1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("11");
						tStringList.Add(Convert.ToString(x2 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("21");
						tStringList.Add(Convert.ToString(y2 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("31");
						tStringList.Add("0.0");
					}
				}
				// Rectangles and polygons become one POLYLINE. Group 66 set to 1 announces that
				// VERTEX entities follow, and group 70 set to 1 marks it closed, so the first
				// point is not repeated at the end.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyRectangle" || MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyPolygon")
				{
					tStringList.Add("0");
					tStringList.Add("POLYLINE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("66");
					tStringList.Add("1");
					tStringList.Add("10");
					tStringList.Add("0.0");
					tStringList.Add("20");
					tStringList.Add("0.0");
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("70");
					tStringList.Add("1");
					// j runs from 1 to the point count and reads point j-1, so each point from 0
					// to the last becomes one vertex.
					for (j = 1; j < MyShapes[i].GetPointsCount() + 1; j++)
					{
						x1 = MyShapes[i].ThePoints[j - 1].X;
						y1 = Height - MyShapes[i].ThePoints[j - 1].Y;
						tStringList.Add("0");
						tStringList.Add("VERTEX");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(y1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
					}
					// SEQEND ends the vertex sequence opened by the 66 flag and takes its own
					// handle.
					tStringList.Add("0");
					tStringList.Add("SEQEND");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
				}
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyElliArc")
				{
					// Circle-mode arcs become a true ARC entity; every other mode is sampled into
					// a closed vertex polyline.
					if ((MyShapes[i] as MyElliArc).ArcMode == MyArcMode.Circle)
					{
						PointF p1 = MyShapes[i].ThePoints[0];
						PointF p2 = MyShapes[i].ThePoints[1];
						PointF p3 = MyShapes[i].ThePoints[2];
						// The flipped center goes into a local copy; the shape's own CenterPoint is
						// left as it is.
						PointF center = MyShapes[i].GetCenterPoint();
						center.Y = Height - center.Y;
						// Fills heightOrRadius with the radius and startAngle and endAngle with the start and end
						// angles, which become groups 40, 50 and 51.
						GetRA1A2By3Points(p1, p2, p3, center, ref heightOrRadius, ref startAngle, ref endAngle);
						// The ARC center is the mirrored local copy. The radius is divided by
						// unitDivisor, while both angles are written as GetRA1A2By3Points returned
						// them.
						tStringList.Add("0");
						tStringList.Add("ARC");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(center.X / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(center.Y / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("40");
						tStringList.Add(Convert.ToString(heightOrRadius / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("50");
						tStringList.Add(Convert.ToString(startAngle, CultureInfo.InvariantCulture));
						tStringList.Add("51");
						tStringList.Add(Convert.ToString(endAngle, CultureInfo.InvariantCulture));
					}
					else
					{
						tStringList.Add("0");
						tStringList.Add("POLYLINE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("66");
						tStringList.Add("1");
						tStringList.Add("10");
						tStringList.Add("0.0");
						tStringList.Add("20");
						tStringList.Add("0.0");
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("70");
						tStringList.Add("1");
						x1 = MyShapes[i].ThePoints[0].X;
						y1 = MyShapes[i].ThePoints[0].Y;
						x2 = MyShapes[i].ThePoints[1].X;
						y2 = MyShapes[i].ThePoints[1].Y;
						double arcX3 = MyShapes[i].ThePoints[2].X;
						double arcY3 = MyShapes[i].ThePoints[2].Y;
						// A and B are the t² and t coefficients of the numerator P0 + B·t + A·t²,
						// with A = P0 - 2·P1 + 2·P2 and B = 2·(P1 - P0). Divided by 1 + t², this
						// is a rational quadratic Bézier with weights 1, 1 and 2. At t = 0 it
						// gives point 0, and at t = 1 it gives (2·P2)/2, which is point 2.
						double arcAX = x1 - 2.0 * x2 + 2.0 * arcX3;
						double arcAY = y1 - 2.0 * y2 + 2.0 * arcY3;
						double arcBX = -2.0 * x1 + 2.0 * x2;
						double arcBY = -2.0 * y1 + 2.0 * y2;
						// The step count is the square root of |A|·100, rounded: for |A| = 10 that
						// is √1000 ≈ 31.6, giving 32 steps and 33 vertices. When |A| is at most
						// 0.0025 the count rounds to 0, arcStep is infinite in double arithmetic,
						// and the loop writes only the start point.
						int arcSteps = Convert.ToInt32(Math.Sqrt(Math.Sqrt(arcAX * arcAX + arcAY * arcAY) * 100.0));
						double arcStep = 1.0 / arcSteps;
						double arcT = 0.0;
						// Vertex handles continue from q, which starts at the next entity handle.
						q = k;
						for (j = 0; j < arcSteps + 1; j++)
						{
							// Vertices are computed from raw screen coordinates and rounded to
							// whole units; the Y mirror is applied only when group 20 is written.
							double arcVertexX = Math.Round((arcAX * arcT * arcT + arcBX * arcT + x1) / (1.0 + arcT * arcT));
							double arcVertexY = Math.Round((arcAY * arcT * arcT + arcBY * arcT + y1) / (1.0 + arcT * arcT));
							arcT += arcStep;
							tStringList.Add("0");
							tStringList.Add("VERTEX");
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(q));
							q++;
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(arcVertexX / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString((Height - arcVertexY) / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("30");
							tStringList.Add("0.0");
						}
						tStringList.Add("0");
						tStringList.Add("SEQEND");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(q));
						q++;
						// k takes over from q after SEQEND, so the next shape keeps numbering with
						// no gaps or repeats.
						k = q;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					}
				}
				// This shape is written as two concentric CIRCLE entities around its mirrored
				// center. The outer radius is half the X distance between points 0 and 1, and the
				// inner radius is half of that. With point 0 at X 10 and point 1 at X 50, the
				// radii are 20 and 10.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyLineLinkLine")
				{
					x1 = MyShapes[i].GetCenterPoint().X;
					y1 = MyShapes[i].GetCenterPoint().Y;
					radiusX = Math.Abs((MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 2f);
					tStringList.Add("0");
					tStringList.Add("CIRCLE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString((Height - y1) / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("40");
					tStringList.Add(Convert.ToString(radiusX / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("0");
					tStringList.Add("CIRCLE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString((Height - y1) / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("40");
					tStringList.Add(Convert.ToString(radiusX / 2.0 / unitDivisor, CultureInfo.InvariantCulture));
				}
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyEllipse")
				{
					x1 = MyShapes[i].GetCenterPoint().X;
					y1 = MyShapes[i].GetCenterPoint().Y;
					// The orientation case comes from how point 1 lies relative to point 0. Cases
					// 1 and 3 have a horizontal first edge, and cases 2 and 4 do not. When no test
					// matches, orientationCase keeps the value from the previous ellipse.
					if (MyShapes[i].ThePoints[0].Y == MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].X < MyShapes[i].ThePoints[1].X)
					{
						orientationCase = 1;
					}
					if (MyShapes[i].ThePoints[0].Y == MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].X > MyShapes[i].ThePoints[1].X)
					{
						orientationCase = 3;
					}
					if (MyShapes[i].ThePoints[0].Y != MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].Y > MyShapes[i].ThePoints[1].Y)
					{
						orientationCase = 2;
					}
					if (MyShapes[i].ThePoints[0].Y != MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].Y < MyShapes[i].ThePoints[1].Y)
					{
						orientationCase = 4;
					}
					// radiusX and radiusY belong to the whole method. If orientationCase has never
					// been set, neither case runs, and the radii keep whatever an earlier shape
					// left there, or 0.
					switch (orientationCase)
					{
						case 1:
						case 3:
							// Cases 1 and 3 take the width from points 0 and 1 and the height from
							// points 0 and 3; cases 2 and 4 swap the roles of points 1 and 3. With
							// point 0 at (60,80), point 1 at (140,80) and point 3 at (60,130),
							// case 1 gives radiusX 40 and radiusY 25.
							radiusX = Math.Abs((MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 2f);
							radiusY = Math.Abs((MyShapes[i].ThePoints[3].Y - MyShapes[i].ThePoints[0].Y) / 2f);
							break;
						case 2:
						case 4:
							radiusX = Math.Abs((MyShapes[i].ThePoints[3].X - MyShapes[i].ThePoints[0].X) / 2f);
							radiusY = Math.Abs((MyShapes[i].ThePoints[1].Y - MyShapes[i].ThePoints[0].Y) / 2f);
							break;
					}
					// Radii within half a unit of each other are exported as one CIRCLE using
					// radiusX; otherwise the ellipse is traced point by point as a polyline.
					if (Math.Abs(radiusX - radiusY) < 0.5)
					{
						tStringList.Add("0");
						tStringList.Add("CIRCLE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(x1 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString((Height - y1) / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("40");
						tStringList.Add(Convert.ToString(radiusX / unitDivisor, CultureInfo.InvariantCulture));
					}
					else
					{
						// Tracing starts at the left end of the horizontal axis, center X minus
						// radiusX, at the center's mirrored Y.
						x2 = x1 - radiusX;
						y2 = Height - y1;
						tStringList.Add("0");
						tStringList.Add("POLYLINE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						// Unlike the other polylines, this one carries the start point in groups
						// 10/20 and sets flag 70 to 8, the DXF 3D-polyline flag. Each vertex sets
						// 70 to 32, the matching 3D-vertex flag, and writes its layer before its
						// handle.
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(x2 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(y2 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("66");
						tStringList.Add("1");
						tStringList.Add("70");
						tStringList.Add("8");
						tStringList.Add("0");
						tStringList.Add("VERTEX");
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(x2 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(y2 / unitDivisor, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("70");
						tStringList.Add("32");
						// The first pass takes 90 equal X steps and puts each vertex at screen Y =
						// center Y + ry·√(1 - (x - cx)²/rx²), then mirrors it. In case 1 the step
						// is (P1.X - P0.X)/90, which is 2·radiusX/90. With center X 100 and
						// radiusX 40, x runs from 60 to 140 in steps of about 0.889. Math.Abs
						// keeps the root's argument non-negative when x lands outside center ±
						// radiusX.
						for (j = 1; j < 91; j++)
						{
							switch (orientationCase)
							{
								case 1:
									x2 += (MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 90f;
									break;
								case 2:
									x2 += (MyShapes[i].ThePoints[2].X - MyShapes[i].ThePoints[1].X) / 90f;
									break;
								case 3:
									x2 += (MyShapes[i].ThePoints[3].X - MyShapes[i].ThePoints[2].X) / 90f;
									break;
								case 4:
									x2 += (MyShapes[i].ThePoints[0].X - MyShapes[i].ThePoints[3].X) / 90f;
									break;
							}
							y2 = Height - (y1 + Math.Sqrt(Math.Abs(radiusY * radiusY * (1.0 - (x2 - x1) * (x2 - x1) / radiusX / radiusX))));
							tStringList.Add("0");
							tStringList.Add("VERTEX");
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(k));
							k++;
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(x2 / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(y2 / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("30");
							tStringList.Add("0.0");
							tStringList.Add("70");
							tStringList.Add("32");
						}
						// The second pass walks the same 90 steps back with the root subtracted,
						// tracing the other half and returning to the start X. The polyline
						// therefore holds 1 + 90 + 90 = 181 vertices.
						for (j = 90; j >= 1; j--)
						{
							switch (orientationCase)
							{
								case 1:
									x2 -= (MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 90f;
									break;
								case 2:
									x2 -= (MyShapes[i].ThePoints[2].X - MyShapes[i].ThePoints[1].X) / 90f;
									break;
								case 3:
									x2 -= (MyShapes[i].ThePoints[3].X - MyShapes[i].ThePoints[2].X) / 90f;
									break;
								case 4:
									x2 -= (MyShapes[i].ThePoints[0].X - MyShapes[i].ThePoints[3].X) / 90f;
									break;
							}
							y2 = Height - (y1 - Math.Sqrt(Math.Abs(radiusY * radiusY * (1.0 - (x2 - x1) * (x2 - x1) / radiusX / radiusX))));
							tStringList.Add("0");
							tStringList.Add("VERTEX");
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(k));
							k++;
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(x2 / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(y2 / unitDivisor, CultureInfo.InvariantCulture));
							tStringList.Add("30");
							tStringList.Add("0.0");
							tStringList.Add("70");
							tStringList.Add("32");
						}
						tStringList.Add("0");
						tStringList.Add("SEQEND");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					}
				}
				// Every shape other than MyPolyBezier ends its pass here. MyPolyBezier falls
				// through to the code below, which uses the same weighted-curve sampling as the
				// non-circle arc.
				if (!(MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyPolyBezier"))
				{
					continue;
				}
				tStringList.Add("0");
				tStringList.Add("POLYLINE");
				tStringList.Add("5");
				tStringList.Add(Convert.ToString(k));
				k++;
				tStringList.Add("8");
				tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
				tStringList.Add("66");
				tStringList.Add("1");
				tStringList.Add("10");
				tStringList.Add("0.0");
				tStringList.Add("20");
				tStringList.Add("0.0");
				tStringList.Add("30");
				tStringList.Add("0.0");
				tStringList.Add("70");
				tStringList.Add("1");
				// Only points 0, 1 and 2 feed the curve, so the polyline runs from point 0 to
				// point 2 and any later points of the shape are not written.
				x1 = MyShapes[i].ThePoints[0].X;
				y1 = MyShapes[i].ThePoints[0].Y;
				x2 = MyShapes[i].ThePoints[1].X;
				y2 = MyShapes[i].ThePoints[1].Y;
				double bezierX3 = MyShapes[i].ThePoints[2].X;
				double bezierY3 = MyShapes[i].ThePoints[2].Y;
				double bezierAX = x1 - 2.0 * x2 + 2.0 * bezierX3;
				double bezierAY = y1 - 2.0 * y2 + 2.0 * bezierY3;
				double bezierBX = -2.0 * x1 + 2.0 * x2;
				double bezierBY = -2.0 * y1 + 2.0 * y2;
				int bezierSteps = Convert.ToInt32(Math.Sqrt(Math.Sqrt(bezierAX * bezierAX + bezierAY * bezierAY) * 100.0));
				double bezierStep = 1.0 / bezierSteps;
				double bezierT = 0.0;
				// q numbers the vertices and SEQEND starting from the handle after the POLYLINE's,
				// and k takes its final value below.
				q = k;
				// Writes bezierSteps+1 vertices, with t going from 0 to 1 in steps of one over bezierSteps.
				for (j = 0; j <= bezierSteps; j++)
				{
					double bezierVertexX = Math.Round((bezierAX * bezierT * bezierT + bezierBX * bezierT + x1) / (1.0 + bezierT * bezierT));
					double bezierVertexY = Math.Round((bezierAY * bezierT * bezierT + bezierBY * bezierT + y1) / (1.0 + bezierT * bezierT));
					bezierT += bezierStep;
					tStringList.Add("0");
					tStringList.Add("VERTEX");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(q));
					q++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(bezierVertexX / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString((Height - bezierVertexY) / unitDivisor, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
				}
				tStringList.Add("0");
				tStringList.Add("SEQEND");
				tStringList.Add("5");
				tStringList.Add(Convert.ToString(q));
				q++;
				k = q;
				tStringList.Add("8");
				tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
			}
			// The whole text is collected in memory first and handed to TStringList.SaveToFile in
			// one call.
			tStringList.Add("0");
			tStringList.Add("ENDSEC");
			tStringList.Add("0");
			tStringList.Add("EOF");
			tStringList.SaveToFile(fileName);
		}

		/// <summary>
		/// Creates the file, delegates the content to SaveToStream and returns that call's result.
		/// Global_Changed is cleared whenever SaveToStream returns, even with false. If
		/// SaveToStream throws, the flag stays set and the finally block still closes the stream.
		/// </summary>
		public bool SaveToFile(string fileName)
		{
			bool result = false;
			// FileMode.Create replaces any existing file, so its old contents are gone before
			// SaveToStream writes anything.
			FileStream fileStream = new FileStream(fileName, FileMode.Create);
			try
			{
				result = SaveToStream(fileStream);
				fileStream.Flush();
				Global_Changed = false;
			}
			finally
			{
				fileStream.Close();
			}
			return result;
		}
		/// <summary>
		/// Follows the same sequence as SaveToFile, but the content comes from SaveToVclStream, and
		/// the same Global_Changed rule applies.
		/// </summary>
		public bool SaveToVclFile(string fileName)
		{
			bool result = false;
			FileStream fileStream = new FileStream(fileName, FileMode.Create);
			try
			{
				result = SaveToVclStream(fileStream);
				fileStream.Flush();
				Global_Changed = false;
			}
			finally
			{
				fileStream.Close();
			}
			return result;
		}
	}
}
