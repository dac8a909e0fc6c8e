// Stand-in for the maker's IXVINOR_ClassLib, which can't be had here: the members of Objets that
// SBOTools calls (settings in the registry, MD5, a reversible cipher, string and file helpers).
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace IXVINOR_ClassLib
{
    public static class Objets
    {
        // Machine-wide settings: HKLM\SOFTWARE\<app>\<section>
        public static string GlobalGetSetting(string pApp, string pSection, string pKey, string pDefault = "")
        {
            return GetSetting(Registry.LocalMachine, "SOFTWARE\\" + pApp + "\\" + pSection, pKey, pDefault);
        }
        public static void GlobalSaveSetting(string pApp, string pSection, string pKey, string pValue)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + pApp + "\\" + pSection)) k.SetValue(pKey, pValue);
        }
        // Per-user settings: HKCU\Software\<app>\<section>
        public static string LocalGetSetting(string pApp, string pSection, string pKey, string pDefault = "")
        {
            return GetSetting(Registry.CurrentUser, "Software\\" + pApp + "\\" + pSection, pKey, pDefault);
        }
        public static void LocalSaveSetting(string pApp, string pSection, string pKey, string pValue)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey("Software\\" + pApp + "\\" + pSection)) k.SetValue(pKey, pValue);
        }
        private static string GetSetting(RegistryKey pRoot, string pPath, string pKey, string pDefault)
        {
            using (RegistryKey k = pRoot.OpenSubKey(pPath))
                return k == null ? pDefault : Convert.ToString(k.GetValue(pKey, pDefault));
        }

        public static string MD5(string pText, bool pUpperCase)
        {
            byte[] h = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pText));
            string s = BitConverter.ToString(h).Replace("-", "");
            return pUpperCase ? s : s.ToLowerInvariant();
        }

        // TripleDES keyed with the MD5 of the key, Base64 text.
        public static string StrCrypt(string pText, string pKey)
        {
            byte[] b = Encoding.UTF8.GetBytes(pText);
            return Convert.ToBase64String(Cipher(pKey, true).TransformFinalBlock(b, 0, b.Length));
        }
        public static string StrDecrypt(string pText, string pKey)
        {
            byte[] b = Convert.FromBase64String(pText);
            return Encoding.UTF8.GetString(Cipher(pKey, false).TransformFinalBlock(b, 0, b.Length));
        }
        private static ICryptoTransform Cipher(string pKey, bool pEncrypt)
        {
            TripleDES des = TripleDES.Create();
            des.Key = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pKey));
            des.Mode = CipherMode.ECB;
            return pEncrypt ? des.CreateEncryptor() : des.CreateDecryptor();
        }

        public static string StrClean(string pText) { return pText.Replace("'", "''"); }
        public static string StrCleanXML(string pText) { return System.Security.SecurityElement.Escape(pText); }
        public static string CleanNomChamp(string pText) { return Regex.Replace(pText, @"\W", ""); }

        public static string FileRead(string pPath, bool pUnicode)
        {
            return File.ReadAllText(pPath, pUnicode ? Encoding.Unicode : Encoding.UTF8);
        }
        public static void FileWrite(string pPath, string pText, bool pAppend = false, bool pUnicode = false)
        {
            Encoding e = pUnicode ? Encoding.Unicode : new UTF8Encoding(false);
            if (pAppend) File.AppendAllText(pPath, pText, e); else File.WriteAllText(pPath, pText, e);
        }
        public static string AppPath(bool pWithSeparator)
        {
            string s = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
            return pWithSeparator ? s + Path.DirectorySeparatorChar : s;
        }
    }
}
