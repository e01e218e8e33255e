/*
 * Gets a file's small shell icon through SHGetFileInfo and returns a managed Icon, freeing the
 * native handle afterwards. A missing file yields null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace Alleza.Tool
{
	public class AstShell
	{
		[DllImport("shell32.dll")]
		private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);
		

		/// <summary>
		/// Sequential layout with the Auto charset lets the fixed-length strings marshal into the
		/// native struct's inline character buffers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Auto)] 
		private struct SHFILEINFO 
		{ 
			public IntPtr hIcon; 
			public Int32 iIcon; 
			public UInt32 dwAttributes; 
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)] 
			public string szDisplayName; 
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)] 
			public string szTypeName; 
		};

		private const uint SHGFI_ICON=0x100;
		private const uint SHGFI_LARGEICON=0; // 'Large icon
		private const uint SHGFI_SMALLICON=0x1; // 'Small icon

		public Icon GetIcon(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			SHFILEINFO fileInfo=new SHFILEINFO();
			// The struct size is passed so the shell knows how much it may write. SHGFI_ICON asks
			// for an icon handle, and SHGFI_SMALLICON selects the small size.
			SHGetFileInfo(path, 0, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), SHGFI_ICON | SHGFI_SMALLICON);
			// The icon is copied so that the shell's handle can be destroyed.
			Icon icon=(Icon)System.Drawing.Icon.FromHandle(fileInfo.hIcon).Clone();
			DestroyIcon(fileInfo.hIcon);
			return icon;
		}

	}
}
