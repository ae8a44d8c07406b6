/*
 * Moves marshalable structs between byte arrays and files through a temporary unmanaged buffer of
 * the type's marshalled size. It also reads and writes zero-terminated strings of one byte per
 * character.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;


namespace FileLib
{
	public class FileSerializer
	{
		public static Object RawDeserialize(byte[] rawdatas, Type anytype)
		{
			int rawsize=Marshal.SizeOf(anytype);
			// Bytes past the struct's size are ignored, and fewer bytes than that give null.
			if(rawsize>rawdatas.Length)
				return null;
			IntPtr buffer=Marshal.AllocHGlobal(rawsize);
			Marshal.Copy(rawdatas,0,buffer,rawsize);
			Object retobj=Marshal.PtrToStructure(buffer, anytype);
			Marshal.FreeHGlobal(buffer);
			return retobj;
		}
 
		public static byte[] RawSerialize(object anything)
		{
			int rawSize=Marshal.SizeOf(anything);
			IntPtr buffer=Marshal.AllocHGlobal(rawSize);
			Marshal.StructureToPtr(anything,buffer,false);
			byte[] rawDatas=new byte[rawSize];
			Marshal.Copy(buffer,rawDatas,0,rawSize);
			Marshal.FreeHGlobal(buffer);
			return rawDatas;
		}

		public static Object ReadStruct(FileStream f, Type anytype)
		{
			byte[] rawdatas = new byte[Marshal.SizeOf(anytype)];
			// A short read (the end of the file) gives null, as RawDeserialize does for short data.
			if (f.Read(rawdatas, 0, Marshal.SizeOf(anytype)) < rawdatas.Length)
				return null;
			return RawDeserialize(rawdatas, anytype);
		}

		public static Object[] ReadStruct(FileStream f, Type anytype, int nStructs)
		{
			Object[] rawStructs = new Object[nStructs];
			for(int i=0; i < nStructs; i++)
			{
				byte[] rawdatas = new byte[Marshal.SizeOf(anytype)];
				// A short read on any element returns null for the whole array, and the elements
				// already read are dropped.
				if (f.Read(rawdatas, 0, Marshal.SizeOf(anytype)) < rawdatas.Length)
					return null;
				rawStructs[i] = RawDeserialize(rawdatas, anytype);
			}
			return rawStructs;
			
		}
		public static string ReadString(FileStream f, int length)
		{
			byte[] rawdatas = new byte[length];
			// The read asks for the full length even when the zero comes early, so fixed-width
			// fields stay aligned; bytes that a short read leaves unfilled stay zero and end the
			// string.
			f.Read(rawdatas, 0, length);
			string s = "";
			for(int i=0; i < length;i++)
			{
				if(rawdatas[i] == 0)
					break;
				s = s + (char)rawdatas[i];
			}
			return s;
		}

		public static void WriteObject(FileStream f, Object o)
		{
			byte[] rawdatas = RawSerialize(o);
			f.Write(rawdatas, 0, rawdatas.Length);
		}

		public static void WriteAsCString(FileStream f, string s)
		{
			char[] cs = s.ToCharArray();
			foreach(char c in cs)
			{
				// Each char is cast to its low 8 bits and ReadString widens each byte back, so
				// text whose code points are all below 256 round-trips.
				f.WriteByte((byte)c);
			}
			f.WriteByte(0);
		}
	}
}
