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
		/// Writes every shape as a DXF ENTITIES section, as alternating group-code and value lines.
		/// Shape types are matched by their full type name, so renaming a shape class or its
		/// namespace drops that shape from the export.
		/// </summary>
		public void SaveToDXF(string fileName)
		{
			int i, j, k, q;
			TStringList tStringList = new TStringList();
			double num;
			double num2;
			double num3;
			double num4;
			double num5 = 0;
			double num6 = 0;
			double num7 = 0;
			double num29 = 0;
			double num30 = 0;
			double num8;
			byte reflayer = 0;
			// Entity handles (group 5) start at 20 and go up by one for each entity, vertex and
			// sequence end written.
			k = 20;
			// Divisor for every exported length and coordinate. At 1 the drawing units pass
			// through unchanged.
			num8 = 1;
			tStringList.Add("0");
			tStringList.Add("SECTION");
			tStringList.Add("2");
			tStringList.Add("ENTITIES");
			for (i = 0; i < GetShapesCount(); i++)
			{
				// Numbers below go through Convert.ToString with the invariant culture, so they
				// always use a '.' decimal point.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyText")
				{
					// A text with Info becomes one TEXT entity whose height is the vertical
					// distance between points 3 and 0.
					if ((MyShapes[i] as MyText).Info != "")
					{
						// Y is flipped as Height - Y because the control's Y axis points down and
						// DXF's points up. For example, Height 400 and Y 100 give 300.
						num = MyShapes[i].ThePoints[3].X;
						num2 = (float)Height - MyShapes[i].ThePoints[3].Y;
						num7 = Math.Abs(MyShapes[i].ThePoints[3].Y - MyShapes[i].ThePoints[0].Y);
						tStringList.Add("0");
						tStringList.Add("TEXT");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(num2 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("40");
						tStringList.Add(Convert.ToString(num7 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("50");
						tStringList.Add(Convert.ToString(MyShapes[i].Angle, CultureInfo.InvariantCulture));
						tStringList.Add("1");
						tStringList.Add((MyShapes[i] as MyText).Info);
					}
					else
					{
						// Each line's vertical step is the measured height of the first line, so
						// Lines must hold at least one entry here.
						SizeF textWidthHeight = GetTextWidthHeight(g, (MyShapes[i] as MyText).Lines[0]);
						for (j = 0; j < (MyShapes[i] as MyText).Lines.Length; j++)
						{
							num = MyShapes[i].ThePoints[3].X;
							// Each next line sits one measured line height lower, so the flipped Y
							// goes down by that height.
							num2 = (float)Height - MyShapes[i].ThePoints[3].Y - textWidthHeight.Height * (float)j;
							tStringList.Add("0");
							tStringList.Add("TEXT");
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(k));
							k++;
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(num2 / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("30");
							tStringList.Add("0.0");
							tStringList.Add("40");
							// The text height comes from the absolute font height, not from the
							// measured line height.
							tStringList.Add(Convert.ToString((float)Math.Abs(MyShapes[i].Font.Height) / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("50");
							tStringList.Add(Convert.ToString(MyShapes[i].Angle, CultureInfo.InvariantCulture));
							tStringList.Add("1");
							tStringList.Add((MyShapes[i] as MyText).Lines[j]);
						}
					}
				}
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyLine")
				{
					num = (MyShapes[i] as MyLine).ThePoints[0].X;
					num2 = (float)Height - (MyShapes[i] as MyLine).ThePoints[0].Y;
					num3 = (MyShapes[i] as MyLine).ThePoints[1].X;
					num4 = (float)Height - (MyShapes[i] as MyLine).ThePoints[1].Y;
					tStringList.Add("0");
					tStringList.Add("LINE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString(num2 / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("11");
					tStringList.Add(Convert.ToString(num3 / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("21");
					tStringList.Add(Convert.ToString(num4 / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("31");
					tStringList.Add("0.0");
				}
				// A link line or polyline of n points becomes n-1 separate LINE entities, one per
				// consecutive pair.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyLinkLine" || MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyPolyLine")
				{
					for (j = 0; j < MyShapes[i].GetPointsCount() - 1; j++)
					{
						num = MyShapes[i].ThePoints[j].X;
						num2 = (float)Height - MyShapes[i].ThePoints[j].Y;
						num3 = MyShapes[i].ThePoints[j + 1].X;
						num4 = (float)Height - MyShapes[i].ThePoints[j + 1].Y;
						tStringList.Add("0");
						tStringList.Add("LINE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(num2 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("11");
						tStringList.Add(Convert.ToString(num3 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("21");
						tStringList.Add(Convert.ToString(num4 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("31");
						tStringList.Add("0.0");
					}
				}
				// Rectangles and polygons become one closed POLYLINE. Group 66 = 1 says vertices
				// follow, and group 70 = 1 marks it closed. The list ends with SEQEND.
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
					// The index is shifted by one, so every point from 0 to count-1 becomes a
					// VERTEX.
					for (j = 1; j < MyShapes[i].GetPointsCount() + 1; j++)
					{
						num = MyShapes[i].ThePoints[j - 1].X;
						num2 = (float)Height - MyShapes[i].ThePoints[j - 1].Y;
						tStringList.Add("0");
						tStringList.Add("VERTEX");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(num2 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
					}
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
					if ((MyShapes[i] as MyElliArc).ArcMode == MyArcMode.Circle)
					{
						PointF point = MyShapes[i].ThePoints[0];
						PointF point2 = MyShapes[i].ThePoints[1];
						PointF point3 = MyShapes[i].ThePoints[2];
						// The flipped center goes into a local copy; the shape's own CenterPoint is
						// left as it is.
						PointF point4 = MyShapes[i].GetCenterPoint();
						point4.Y = (float)Height - point4.Y;
						// Fills num7 with the radius and num29 and num30 with the start and end
						// angles, which become groups 40, 50 and 51.
						GetRA1A2By3Points(point, point2, point3, point4, ref num7, ref num29, ref num30);
						tStringList.Add("0");
						tStringList.Add("ARC");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(point4.X / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(point4.Y / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("40");
						tStringList.Add(Convert.ToString(num7 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("50");
						tStringList.Add(Convert.ToString(num29, CultureInfo.InvariantCulture));
						tStringList.Add("51");
						tStringList.Add(Convert.ToString(num30, CultureInfo.InvariantCulture));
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
						num = MyShapes[i].ThePoints[0].X;
						num2 = MyShapes[i].ThePoints[0].Y;
						num3 = MyShapes[i].ThePoints[1].X;
						num4 = MyShapes[i].ThePoints[1].Y;
						double num9 = MyShapes[i].ThePoints[2].X;
						double num10 = MyShapes[i].ThePoints[2].Y;
						// Quadratic coefficients from the three control points. The vertex count
						// is derived from the magnitude of the squared term.
						double num11 = num - 2.0 * num3 + 2.0 * num9;
						double num12 = num2 - 2.0 * num4 + 2.0 * num10;
						double num13 = -2.0 * num + 2.0 * num3;
						double num14 = -2.0 * num2 + 2.0 * num4;
						// Sample count grows with the square root of the curve's bend. For
						// example, terms 3 and 4 give a magnitude of 5, times 100 is 500, and the
						// square root rounds to 22.
						int num31 = Convert.ToInt32(Math.Sqrt(Math.Sqrt(num11 * num11 + num12 * num12) * 100.0));
						double num15 = 1.0 / (double)num31;
						double num16 = 0.0;
						// Vertex handles continue from q, which starts at the next entity handle.
						q = k;
						for (j = 0; j < num31 + 1; j++)
						{
							// Each vertex coordinate is rounded to a whole unit before the Y flip.
							double num17 = Math.Round((num11 * num16 * num16 + num13 * num16 + num) / (1.0 + num16 * num16));
							double num18 = Math.Round((num12 * num16 * num16 + num14 * num16 + num2) / (1.0 + num16 * num16));
							num16 += num15;
							tStringList.Add("0");
							tStringList.Add("VERTEX");
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(q));
							q++;
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(num17 / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(((float)Height - num18) / (double)num8, CultureInfo.InvariantCulture));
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
				}
				// Exported as two concentric CIRCLE entities. The inner radius is half the outer
				// one. For example, X values 10 and 50 give radii 20 and 10.
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyLineLinkLine")
				{
					num = MyShapes[i].GetCenterPoint().X;
					num2 = MyShapes[i].GetCenterPoint().Y;
					num5 = Math.Abs((MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 2f);
					tStringList.Add("0");
					tStringList.Add("CIRCLE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					// The center Y is flipped here at write time, not when it is read.
					tStringList.Add(Convert.ToString(((float)Height - num2) / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("40");
					tStringList.Add(Convert.ToString(num5 / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("0");
					tStringList.Add("CIRCLE");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(k));
					k++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString(((float)Height - num2) / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("30");
					tStringList.Add("0.0");
					tStringList.Add("40");
					tStringList.Add(Convert.ToString(num5 / 2.0 / (double)num8, CultureInfo.InvariantCulture));
				}
				if (MyShapes[i].ToString() == "Pelvivel.UltraGraphics.MyEllipse")
				{
					num = MyShapes[i].GetCenterPoint().X;
					num2 = MyShapes[i].GetCenterPoint().Y;
					// The orientation case comes from how point 1 lies relative to point 0. Cases
					// 1 and 3 have a horizontal first edge, and cases 2 and 4 do not. When no test
					// matches, reflayer keeps the value from the previous ellipse.
					if (MyShapes[i].ThePoints[0].Y == MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].X < MyShapes[i].ThePoints[1].X)
					{
						reflayer = 1;
					}
					if (MyShapes[i].ThePoints[0].Y == MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].X > MyShapes[i].ThePoints[1].X)
					{
						reflayer = 3;
					}
					if (MyShapes[i].ThePoints[0].Y != MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].Y > MyShapes[i].ThePoints[1].Y)
					{
						reflayer = 2;
					}
					if (MyShapes[i].ThePoints[0].Y != MyShapes[i].ThePoints[1].Y && MyShapes[i].ThePoints[0].Y < MyShapes[i].ThePoints[1].Y)
					{
						reflayer = 4;
					}
					// Cases 1 and 3 take the half-width from points 0 and 1, and cases 2 and 4
					// take it from points 0 and 3.
					switch (reflayer)
					{
						case 1:
						case 3:
							num5 = Math.Abs((MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 2f);
							num6 = Math.Abs((MyShapes[i].ThePoints[3].Y - MyShapes[i].ThePoints[0].Y) / 2f);
							break;
						case 2:
						case 4:
							num5 = Math.Abs((MyShapes[i].ThePoints[3].X - MyShapes[i].ThePoints[0].X) / 2f);
							num6 = Math.Abs((MyShapes[i].ThePoints[1].Y - MyShapes[i].ThePoints[0].Y) / 2f);
							break;
					}
					// Radii that differ by less than half a unit are written as a single CIRCLE.
					if (Math.Abs(num5 - num6) < 0.5)
					{
						tStringList.Add("0");
						tStringList.Add("CIRCLE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(num / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(((float)Height - num2) / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("40");
						tStringList.Add(Convert.ToString(num5 / (double)num8, CultureInfo.InvariantCulture));
					}
					else
					{
						// Tracing starts at the left end of the horizontal axis, at center X minus
						// the X radius.
						num3 = num - num5;
						num4 = (float)Height - num2;
						tStringList.Add("0");
						tStringList.Add("POLYLINE");
						tStringList.Add("5");
						tStringList.Add(Convert.ToString(k));
						k++;
						tStringList.Add("8");
						tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
						tStringList.Add("10");
						tStringList.Add(Convert.ToString(num3 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(num4 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("66");
						tStringList.Add("1");
						// Flag 8 is the DXF 3D-polyline flag. Each vertex carries the matching
						// flag 32.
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
						tStringList.Add(Convert.ToString(num3 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("20");
						tStringList.Add(Convert.ToString(num4 / (double)num8, CultureInfo.InvariantCulture));
						tStringList.Add("30");
						tStringList.Add("0.0");
						tStringList.Add("70");
						tStringList.Add("32");
						// Upper half: 90 steps across the width, with Y taken from the ellipse
						// equation above the center.
						for (j = 1; j < 91; j++)
						{
							switch (reflayer)
							{
								case 1:
									num3 += (MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 90f;
									break;
								case 2:
									num3 += (MyShapes[i].ThePoints[2].X - MyShapes[i].ThePoints[1].X) / 90f;
									break;
								case 3:
									num3 += (MyShapes[i].ThePoints[3].X - MyShapes[i].ThePoints[2].X) / 90f;
									break;
								case 4:
									num3 += (MyShapes[i].ThePoints[0].X - MyShapes[i].ThePoints[3].X) / 90f;
									break;
							}
							// The absolute value keeps the square root defined when float steps
							// carry X a little past the radius.
							num4 = (float)Height - (num2 + Math.Sqrt(Math.Abs(num6 * num6 * (1.0 - (num3 - num) * (num3 - num) / num5 / num5))));
							tStringList.Add("0");
							tStringList.Add("VERTEX");
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(k));
							k++;
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(num3 / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(num4 / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("30");
							tStringList.Add("0.0");
							tStringList.Add("70");
							tStringList.Add("32");
						}
						// Lower half: 90 steps back across the width, mirrored below the center.
						for (j = 90; j >= 1; j--)
						{
							switch (reflayer)
							{
								case 1:
									num3 -= (MyShapes[i].ThePoints[1].X - MyShapes[i].ThePoints[0].X) / 90f;
									break;
								case 2:
									num3 -= (MyShapes[i].ThePoints[2].X - MyShapes[i].ThePoints[1].X) / 90f;
									break;
								case 3:
									num3 -= (MyShapes[i].ThePoints[3].X - MyShapes[i].ThePoints[2].X) / 90f;
									break;
								case 4:
									num3 -= (MyShapes[i].ThePoints[0].X - MyShapes[i].ThePoints[3].X) / 90f;
									break;
							}
							num4 = (float)Height - (num2 - Math.Sqrt(Math.Abs(num6 * num6 * (1.0 - (num3 - num) * (num3 - num) / num5 / num5))));
							tStringList.Add("0");
							tStringList.Add("VERTEX");
							tStringList.Add("8");
							tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
							tStringList.Add("5");
							tStringList.Add(Convert.ToString(k));
							k++;
							tStringList.Add("10");
							tStringList.Add(Convert.ToString(num3 / (double)num8, CultureInfo.InvariantCulture));
							tStringList.Add("20");
							tStringList.Add(Convert.ToString(num4 / (double)num8, CultureInfo.InvariantCulture));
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
				// Every shape except a poly-Bezier ends its pass here.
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
				num = MyShapes[i].ThePoints[0].X;
				num2 = MyShapes[i].ThePoints[0].Y;
				num3 = MyShapes[i].ThePoints[1].X;
				num4 = MyShapes[i].ThePoints[1].Y;
				double num19 = MyShapes[i].ThePoints[2].X;
				double num20 = MyShapes[i].ThePoints[2].Y;
				double num21 = num - 2.0 * num3 + 2.0 * num19;
				double num22 = num2 - 2.0 * num4 + 2.0 * num20;
				double num23 = -2.0 * num + 2.0 * num3;
				double num24 = -2.0 * num2 + 2.0 * num4;
				// Uses the same sampling rule as the non-circular arc above: the square root of
				// 100 times the magnitude of the squared term.
				int num32 = Convert.ToInt32(Math.Sqrt(Math.Sqrt(num21 * num21 + num22 * num22) * 100.0));
				double num25 = 1.0 / (double)num32;
				double num26 = 0.0;
				q = k;
				// Writes num32+1 vertices, with t going from 0 to 1 in steps of one over num32.
				for (j = 0; j <= num32; j++)
				{
					double num27 = Math.Round((num21 * num26 * num26 + num23 * num26 + num) / (1.0 + num26 * num26));
					double num28 = Math.Round((num22 * num26 * num26 + num24 * num26 + num2) / (1.0 + num26 * num26));
					num26 += num25;
					tStringList.Add("0");
					tStringList.Add("VERTEX");
					tStringList.Add("5");
					tStringList.Add(Convert.ToString(q));
					q++;
					tStringList.Add("8");
					tStringList.Add(GetLayerNameById(MyShapes[i].LayerId));
					tStringList.Add("10");
					tStringList.Add(Convert.ToString(num27 / (double)num8, CultureInfo.InvariantCulture));
					tStringList.Add("20");
					tStringList.Add(Convert.ToString(((float)Height - num28) / (double)num8, CultureInfo.InvariantCulture));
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
			tStringList.Add("0");
			tStringList.Add("ENDSEC");
			tStringList.Add("0");
			tStringList.Add("EOF");
			// The list is written only after the whole drawing has been serialized.
			tStringList.SaveToFile(fileName);
		}

		/// <summary>
		/// Writes the native format. FileMode.Create truncates an existing file. The
		/// unsaved-changes flag is cleared whenever SaveToStream returns, even when it returns
		/// false. If it throws, the flag stays set and the stream is still closed.
		/// </summary>
		public bool SaveToFile(string fileName)
		{
			bool result = false;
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
		/// Same flow as SaveToFile, but writes through SaveToVclStream.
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
