/*
 * Reads and writes INI files by loading the whole file as Shift_JIS lines, editing that line list
 * in memory and writing every line back, so each call reopens the file and nothing is cached
 * between calls. The two getters go through ReadValue, which uses FindSection to find the first
 * heading whose name matches without case, and the line where the next heading starts. ReadValue
 * then uses FindKey to scan only the lines between them. WritePrivateProfileString uses the same
 * two lookups to decide whether to replace, insert or remove lines.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GuardExpress
{
	/// <summary>
	/// INI ファイルの読み書き（Win32 の GetPrivateProfileString などと同じ呼び方と規則）。
	/// kernel32 の無い環境でも動くように、ファイルを直接読み書きする。
	/// セクション名とキー名は大文字小文字を区別しない。
	/// </summary>
	public class IniFile
	{
		/// <summary>ファイルの文字コード（日本語版 Windows の ANSI コードページ）</summary>
		private static Encoding ENC = Encoding.GetEncoding("Shift_JIS");

		/// <summary>
		/// 文字列を取得する。ファイルかキーが無い場合は既定値。
		/// 最大 nSize-1 文字をコピーし、コピーした文字数を返す。
		/// </summary>
		public static uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName)
		{
			// A null from ReadValue means the file, section or key is missing; an empty value
			// found in the file stays empty and does not fall back to the default.
			string val = ReadValue(lpAppName, lpKeyName, lpFileName);
			if( val == null ) {
				val = (lpDefault == null) ? "" : lpDefault;
			}
			// nSize 0 is handled first because nSize - 1 would wrap around as an unsigned value.
			// Otherwise at most nSize-1 characters are kept: with nSize 4 and "changed" the result
			// is "cha" and 3 is returned.
			if( nSize == 0 ) {
				val = "";
			} else if( val.Length > nSize - 1 ) {
				val = val.Substring(0, (int)nSize - 1);
			}
			// Clears the caller's builder first, so earlier content never stays in front of the
			// result.
			lpReturnedString.Length = 0;
			lpReturnedString.Append(val);
			return (uint)val.Length;
		}

		/// <summary>
		/// 数値を取得する。キーが無い場合だけ既定値、数字で始まらない値は 0。
		/// </summary>
		public static uint GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName)
		{
			string val = ReadValue(lpAppName, lpKeyName, lpFileName);
			if( val == null ) {
				return (uint)nDefault;
			}
			// Only an optional minus and leading digits count: "42abc" gives 42, while "abc" or an
			// empty value gives 0, not the default.
			Match m = Regex.Match(val, "^-?[0-9]+");
			if( !m.Success ) {
				return 0;
			}
			return (uint)LIB.ToInt(m.Value);
		}

		/// <summary>
		/// 文字列を書き込む。キーが null ならセクションを、値が null ならキーを削除する。
		/// ファイルとセクションが無ければ作る。
		/// </summary>
		public static bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName)
		{
			ArrayList lines = ReadLines(lpFileName);
			int end;
			// end is the line where the next heading starts, or the line count when the section is
			// last.
			int sec = FindSection(lines, lpAppName, out end);

			if( lpKeyName == null ) {
				if( sec >= 0 ) {
					// Removes the heading and every line up to the next heading, including blank
					// or other lines inside the section.
					lines.RemoveRange(sec, end - sec);
				}
			} else {
				if( sec < 0 ) {
					// Deleting a key from a missing section leaves the file untouched and still
					// reports success.
					if( lpString == null ) {
						return true;
					}
					// A new section is appended at the end of the file; sec and end then frame an
					// empty section, so the key is inserted right after the heading.
					lines.Add("[" + lpAppName + "]");
					sec = lines.Count - 1;
					end = lines.Count;
				}
				int key = FindKey(lines, sec, end, lpKeyName);
				if( lpString == null ) {
					if( key >= 0 ) {
						lines.RemoveAt(key);
					}
				} else if( key >= 0 ) {
					lines[key] = lpKeyName + "=" + lpString;
				} else {
					// A new key goes at end, just before the next heading, so it follows every
					// line already in the section.
					lines.Insert(end, lpKeyName + "=" + lpString);
				}
			}

			// Only the write is guarded; any exception from it returns false.
			try {
				File.WriteAllLines(lpFileName, (string[])lines.ToArray(typeof(string)), ENC);
			} catch( Exception ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// キーの値を返す。ファイル、セクション、キーのどれかが無ければ null。
		/// </summary>
		private static string ReadValue(string lpAppName, string lpKeyName, string lpFileName)
		{
			ArrayList lines = ReadLines(lpFileName);
			int end;
			int sec = FindSection(lines, lpAppName, out end);
			if( sec < 0 ) {
				return null;
			}
			int key = FindKey(lines, sec, end, lpKeyName);
			if( key < 0 ) {
				return null;
			}
			string line = (string)lines[key];
			// FindKey only matches lines with '=' after a nonempty name, so IndexOf finds it;
			// everything after the first '=' is the value, trimmed of surrounding whitespace.
			return line.Substring(line.IndexOf('=') + 1).Trim();
		}

		private static ArrayList ReadLines(string lpFileName)
		{
			// A missing file reads as no lines, so every lookup fails and a write creates the
			// file.
			if( !File.Exists(lpFileName) ) {
				return new ArrayList();
			}
			return new ArrayList(File.ReadAllLines(lpFileName, ENC));
		}

		/// <summary>
		/// セクション見出しの行番号を返す（無ければ -1）。end は次の見出しの行番号。
		/// </summary>
		private static int FindSection(ArrayList lines, string lpAppName, out int end)
		{
			int sec = -1;
			end = lines.Count;
			for( int idx = 0; idx < lines.Count; idx++ ) {
				string line = ((string)lines[idx]).Trim();
				// A heading is any trimmed line with brackets at both ends; the name inside is
				// trimmed too and compared without case.
				if( !line.StartsWith("[") || !line.EndsWith("]") ) {
					continue;
				}
				// Once the matching heading is seen, the next heading ends the section, so later
				// headings with the same name are never reached.
				if( sec >= 0 ) {
					end = idx;
					break;
				}
				if( string.Compare(line.Substring(1, line.Length - 2).Trim(), lpAppName, true) == 0 ) {
					sec = idx;
				}
			}
			return sec;
		}

		/// <summary>
		/// セクション内のキーの行番号を返す（無ければ -1）。
		/// </summary>
		private static int FindKey(ArrayList lines, int sec, int end, string lpKeyName)
		{
			for( int idx = sec + 1; idx < end; idx++ ) {
				string line = (string)lines[idx];
				int pos = line.IndexOf('=');
				// pos > 0 skips lines without '=' and lines that start with it.
				if( pos > 0 && string.Compare(line.Substring(0, pos).Trim(), lpKeyName, true) == 0 ) {
					return idx;
				}
			}
			return -1;
		}
	}
}
