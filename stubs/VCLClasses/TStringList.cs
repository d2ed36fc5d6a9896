// Stand-in for the Delphi VCL TStringList that SaveToDXF (MyCAD.DxfAndFiles.cs) writes its lines into.
// No package serves it; only the members the library calls are here.
using System.Collections.Generic;
using System.IO;

namespace VCLClasses
{
    public class TStringList
    {
        private readonly List<string> lines = new List<string>();

        public void Add(string s)
        {
            lines.Add(s);
        }

        public void SaveToFile(string fileName)
        {
            File.WriteAllLines(fileName, lines.ToArray());
        }
    }
}
