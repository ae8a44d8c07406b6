/*
 * Reads string, integer and float values from INI files through the Win32 private-profile
 * functions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FileLib
{
public class INI
{
	[DllImport("kernel32.dll",CharSet=CharSet.Unicode,SetLastError=true)]
	private static extern int GetPrivateProfileString(string appName, string keyName, string defaultString, string returnString,int size,string filename);
	[DllImport("kernel32.dll",CharSet=CharSet.Unicode,SetLastError=true)]
	private static extern int GetPrivateProfileInt(string appName,string keyName,int defaultInt,string filename);

	public static string ReadString(string inifile, string section, string keyname)
	{
		string tmpStr = new String(' ',1024) ;
		// A missing key yields the default text "[null]"; the result is then cut at the first null
		// character.
		GetPrivateProfileString (section, keyname, "[null]", tmpStr, 1024, inifile );
		int end = tmpStr.IndexOf('\0',0,tmpStr.Length);
		if (end != -1)
			tmpStr = tmpStr.Remove(end,tmpStr.Length - end);
		return tmpStr;
	}
	public static int ReadInt(string inifile, string section, string keyname)
	{
		// A missing key gives the default 0.
		return GetPrivateProfileInt(section, keyname,0, inifile);
	}
	public static float ReadFloat(string inifile, string section, string keyname)
	{
		string tmpStr = new String(' ',128);
		GetPrivateProfileString (section, keyname, "0", tmpStr, 128, inifile);
		int end = tmpStr.IndexOf('\0',0,tmpStr.Length);
		if (end != -1)
			tmpStr = tmpStr.Remove(end,tmpStr.Length - end);
		// float.Parse uses the current culture and throws if the text is not a number; a missing
		// key reads as "0" and gives 0.
		return float.Parse(tmpStr);
	}
} }
