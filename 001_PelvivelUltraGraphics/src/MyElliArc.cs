using System;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
    public class MyElliArc : MyPolyBezier
    {
        public MyElliArc(MyCAD AOwner) : base(AOwner)
        {
        }

        public MyArcMode ArcMode { get; set; }
    }
}
