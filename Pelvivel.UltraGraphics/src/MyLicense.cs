/*
 * Holds the key string handed in by the provider and returns it unchanged; Dispose does nothing
 * because no resources are held.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
    public class MyLicense : License
    {
        private string licenseKey;

        public MyLicense(string Key)
        {
            licenseKey = Key;
        }

        public override string LicenseKey
        {
            get { return licenseKey; }
        }

        public override void Dispose() { }
    }
}
