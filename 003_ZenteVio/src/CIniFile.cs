/*
 * Reads and writes Windows INI files through the Win32 profile-string functions, keeping the file,
 * a current section and the last key as state. GoToSection picks the section that GetValue,
 * GetKeys and PutValue use. GetSections clears it, so GoToSection is needed again afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenteVio
{
	public class CINIFile
	{
		private string _fileName;
		private string _section;
		private string _key;

		#region External DLL functions

		[DllImport("KERNEL32.DLL", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		private static extern int GetPrivateProfileStringW(string lpAppName,string lpKeyName,string lpDefault,string Buffer,int BufferLen,string lpFileName);

		[DllImport("KERNEL32.DLL", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		private static extern int WritePrivateProfileStringW(string lpAppName,string lpKeyName,string Buffer,string lpFileName);
		#endregion

		public CINIFile(string FileName)
		{
			_fileName = FileName;
			_section = null;
			_key = null;
		}

		/// <summary>
		/// A null Key asks Win32 for every key name in the section as a null-separated list, or for
		/// every section name when the section is also null. Separators become commas, so keys A
		/// and B come back as "A,B". The returned count n bounds the result.
		/// </summary>
		private int GetValue(string Key, ref string s)
		{
			int n=0;
			_key = Key;
			string lpDefault = "";
			s = new string(' ', 1024);
			n = GetPrivateProfileStringW(_section, _key, lpDefault, s, s.Length, _fileName);
			for (int i=0; i<n; i++)
				if (s.Substring(i, 1)=="\0")
					s = s.Substring(0, i) + "," + s.Substring(i+1);
			s = s.Substring(0, n);
			return n;
		}

		public void GoToSection(string Section)
		{
			_section = Section;
		}

		public int GetKeys(ref string s)
		{
			return GetValue(null, ref s);
		}

		public int GetSections(ref string s)
		{
			_section = null;
			return GetValue(null, ref s);
		}

		public string GetValue(string Key)
		{
			string s="";
			GetValue(Key, ref s);
			return s;
		}

		public int PutValue(string Key, string s)
		{
			_key = Key;
			return WritePrivateProfileStringW(_section, _key, s, _fileName);
		}
	}
}
