/*
 * Decides whether the control is licensed. At run time it only checks that a key was saved for the
 * type in the license context. Otherwise it reads an encrypted value from a key under HKEY_USERS,
 * decrypts it and compares it with the current disk number from Encryption, then saves the
 * encrypted value into the context. Any failure shows a message box and then throws
 * LicenseException or returns null, depending on allowExceptions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Pelvivel.UltraGraphics
{
    public class MyLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                // The saved key is wrapped as-is and is not decrypted or checked against the disk
                // here.
                string savedLicenseKey = context.GetSavedLicenseKey(type, null);
                if (savedLicenseKey != null)
                    return new MyLicense(savedLicenseKey);
                else
                {
                    // Both branches show the message first; allowExceptions decides between
                    // throwing and returning null.
                    if (allowExceptions)
                    {
                        MessageBox.Show(d.o("VABDAEEARAAgAG4AbwB0ACAAcgBlAGcAaQBzAHQAZQByAGUAZAAu"));
                        throw new LicenseException(type);
                    }

                    MessageBox.Show(d.o("VABDAEEARAAgAG4AbwB0ACAAcgBlAGcAaQBzAHQAZQByAGUAZAAu"));
                    return null;
                }
            }
            else
            {
                string cPUserRegInfo = null;
                // The subkey is opened writable, and a missing subkey leaves cPUserRegInfo null so
                // the failure path below runs.
                RegistryKey registryKey = Registry.Users.OpenSubKey(d.o("LgBEAEUARgBBAFUATABUAFwAUwBvAGYAdAB3AGEAcgBlAFwAVwBJAE4ARABMAEwAUwAyAA=="), true);
                if (registryKey == null)
                    MessageBox.Show(d.o("VABDAEEARAAgAG4AbwB0ACAAcgBlAGcAaQBzAHQAZQByAGUAZAAuAA=="));
                else
                {
                    if (registryKey.GetValue(d.o("YgA=")) != null)
                    {
                        string myEncryptedNo = registryKey.GetValue(d.o("YgA=")).ToString();
                        Encryption e = new Encryption();
                        string currentDiskNo = e.GetDiskNo();
                        // If the decrypted value does not match this machine's disk number,
                        // cPUserRegInfo stays null and the license is refused.
                        if (e.Decrypt(myEncryptedNo) != currentDiskNo)
                            MessageBox.Show(d.o("VABDAEEARAAgAHIAZQBnAGkAcwB0AGUAcgBlAGQAIABlAHIAcgBvAHIALgA="));
                        else
                            cPUserRegInfo = myEncryptedNo;
                    }
                    else
                        MessageBox.Show(d.o("VABDAEEARAAgAG4AbwB0ACAAcgBlAGcAaQBzAHQAZQByAGUAZAAuAA=="));
                }

                if (registryKey != null)
                    registryKey.Close();
                if (cPUserRegInfo == null)
                {
                    if (allowExceptions)
                    {
                        MessageBox.Show(d.o("VABDAEEARAAgAG4AbwB0ACAAcgBlAGcAaQBzAHQAZQByAGUAZAAu"));
                        throw new LicenseException(type);
                    }

                    MessageBox.Show(d.o("VABDAEEARAAgAG4AbwB0ACAAcgBlAGcAaQBzAHQAZQByAGUAZAAu"));
                    return null;
                }
                else
                {
                    // Storing the key in the context lets a later runtime request find it through
                    // GetSavedLicenseKey.
                    context.SetSavedLicenseKey(type, cPUserRegInfo);
                    return new MyLicense(cPUserRegInfo);
                }
            }
        }
    }
}
