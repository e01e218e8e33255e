/*
 * Converts between bytes or text and Quoted-Printable form through a 256-entry table, filled per
 * instance in the constructor, that maps each byte either to itself for printable ASCII other than
 * '=' or to '=' plus two uppercase hex digits. EncodeFromString splits text into lines, encodes
 * each line's bytes in the given encoding through EncodeFromBytes and rejoins them with CRLF.
 * EncodeFromBytes restores tabs and spaces except at line end and inserts '=' CRLF soft breaks so
 * lines stay within 76 characters. DecodeToBytes removes soft breaks and turns each =XX back into
 * a byte, and DecodeToSting decodes those bytes with a chosen encoding.
 */
using System;
using System.Text;
using System.IO;

namespace Alleza.Tool
{
	/// <summary>
	/// AstQuotedPrintable
	/// </summary>
	public class AstQuotedPrintable
	{
		private	const	string	CRLF = "\r\n";
		/// <summary>
		/// Indexed by byte value; the constructor fills every slot before any encoding runs.
		/// </summary>
		private	string[]	mstrEncoded = new string[256];
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 초기화
		/// </summary>
		public		AstQuotedPrintable()
		{
			this.SetupEncodeData();
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 문자열을 변환하여 Quoted-Printable 형식으로 돌린다
		/// Encode From String
		/// </summary>
		public	string	EncodeFromString(string srcText, System.Text.Encoding srcEncoding)
		{
			if (srcText == "")
			{
				return "";
			}
			StringBuilder	sb = new StringBuilder();
			string	strSrc = srcText;
			// CRLF, a lone LF and a lone CR all become one break; e.g. "a\nb" encodes to "a\r\nb",
			// and a trailing break leaves a final empty line so the output also ends with CRLF.
			strSrc = strSrc.Replace(CRLF, "\r");
			strSrc = strSrc.Replace("\n", "\r");
			string[]	strs = strSrc.Split(new char[] {'\r'});
			for (int intCount = 0; intCount < strs.Length; intCount ++)
			{
				string	s = strs[intCount];
				byte[]	srcBytes = srcEncoding.GetBytes(s);
				// Each line is encoded separately, so its breaks stay hard CRLFs rather than
				// =0D=0A.
				string	dst = this.EncodeFromBytes(srcBytes);
				sb.Append(dst);
				if (intCount < strs.Length - 1)
				{
					sb.Append(CRLF);
				}
			}
			return sb.ToString();
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Byte형 배열을 escape하여 Quoted-Printable 형식으로 돌린다
		/// Encode From Bytes
		/// </summary>
		public	string	EncodeFromBytes(byte[] srcBytes)
		{
			if (srcBytes == null)
			{
				return "";
			}
			StringBuilder	sbDest = new StringBuilder();
			StringBuilder	sbEscaped = new StringBuilder();
			for (int intCount = 0; intCount < srcBytes.Length; intCount ++)
			{
				// Space and tab come out of the table as =20 and =09 and are turned back into
				// literal characters line by line below.
				sbEscaped.Append(mstrEncoded[srcBytes[intCount]]);
			}
			string	src = sbEscaped.ToString();
			if (src.Length > 76)
			{
				int	intLimit = src.Length;
				int	intIndex = 0;
				while (intIndex < intLimit)
				{
					int	intLen = 0;
					// Only a remainder longer than 76 characters is split; a remainder of exactly
					// 76 becomes the last line as is.
					if (intLimit - intIndex > 76)
					{
						// A line normally takes 75 characters, which makes 76 with the '=' soft
						// break; if an escape starts at offset 73 or 74 the line stops before it
						// so no =XX is cut. E.g. 100 escaped characters with no such '=' give 75
						// characters, '=' CRLF, then 25.
						if (src.Substring(intIndex + 73, 1) == "=")
						{
							intLen = 73;
						}
						else if (src.Substring(intIndex + 74, 1) == "=")
						{
							intLen = 74;
						}
						else
						{
							intLen = 75;
						}
					}
					else
					{
						intLen = intLimit - intIndex;
					}
					string	strTemp = src.Substring(intIndex, intLen);
					// Restoring tab and space after the split can only shorten a line, since each
					// =09 or =20 shrinks to one character.
					strTemp = strTemp.Replace("=09", "\t");
					strTemp = strTemp.Replace("=20", " ");
					int	intTempLen = strTemp.Length;
					string	strTempLast = strTemp.Substring(intTempLen - 1, 1);
					string	strDest;
					// A tab or space at the end of a line is escaped again so whitespace before a
					// break is kept; e.g. bytes "a b " become "a b=20".
					switch (strTempLast)
					{
						case	"\t":
							strDest = strTemp.Substring(0, intTempLen - 1) + "=09";
							break;
						case	" ":
							strDest = strTemp.Substring(0, intTempLen - 1) + "=20";
							break;
						default:
							strDest = strTemp;
							break;
					}
					sbDest.Append(strDest);
					intIndex += intLen;
					// No soft break follows the final piece.
					if (intIndex < intLimit)
					{
						sbDest.Append("="+CRLF);
					}
				}
			}
			else
			{
				string	strTemp = src;
				if (strTemp != "")
				{
					strTemp = strTemp.Replace("=09", "\t");
					strTemp = strTemp.Replace("=20", " ");
					int	intTempLen = strTemp.Length;
					string	strTempLast = strTemp.Substring(intTempLen - 1, 1);
					string	strDest;
					switch (strTempLast)
					{
						case	"\t":
							strDest = strTemp.Substring(0, intTempLen - 1) + "=09";
							break;
						case	" ":
							strDest = strTemp.Substring(0, intTempLen - 1) + "=20";
							break;
						default:
							strDest = strTemp;
							break;
					}
					sbDest.Append(strDest);
				}
			}
			return sbDest.ToString();
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Quoted-Printable형식의 문자열을 원래의 변수로 환원한다
		/// Decode To String
		/// </summary>
		public	string	DecodeToSting(string srcText, System.Text.Encoding dstEncoding)
		{
			string	dstText = "";
			byte[]	btDst = null;
			// Any exception, such as from a null srcText or dstEncoding, is swallowed and an empty
			// string returned.
			try
			{
				btDst = this.DecodeToBytes(srcText);
				dstText = dstEncoding.GetString(btDst);
			}
			catch
			{
			}
			return dstText;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Quoted-Printable형식의 문자열을 원래의 변수로 환원한다
		/// Decode To Bytes
		/// </summary>
		public	byte[]	DecodeToBytes(string srcText)
		{
			string	strTemp = srcText;
			MemoryStream	ms = new MemoryStream(1024);
			// Line endings are first reduced to CR so that '=' CR marks every soft break; removing
			// it joins the lines, e.g. "ab=\r\ncd" becomes "abcd", and the remaining CRs become
			// CRLF hard breaks.
			strTemp = strTemp.Replace(CRLF, "\r");
			strTemp = strTemp.Replace("\n", "\r");
			strTemp = strTemp.Replace("=\r", "");
			strTemp = strTemp.Replace("\r", CRLF);
			int	intPos = 0;
			while (intPos < strTemp.Length)
			{
				if (strTemp.Substring(intPos, 1) == "=")
				{
					string		strHex = "";
					try
					{
						// Two hex digits after '=' become one byte in either letter case, e.g.
						// "=3D" writes 0x3D.
						strHex = strTemp.Substring(intPos + 1, 2);
						ms.WriteByte(Convert.ToByte(strHex, 16));
					}
					catch
					{
						try
						{
							// An '=' not followed by valid hex is copied as its three characters;
							// with fewer than three left, as for a final lone '=', nothing is
							// written, and three characters are skipped either way.
							string	strEscape = strTemp.Substring(intPos, 3);
							byte[]	btEscape = System.Text.Encoding.ASCII.GetBytes(strEscape);
							ms.Write(btEscape, 0, btEscape.Length);
						}
						catch
						{
						}
					}
					intPos += 3;
				}
				else
				{
					try
					{
						string	strChar = strTemp.Substring(intPos, 1);
						// Any other character is written as its code; one above 255 makes
						// Convert.ToByte throw and is dropped.
						ms.WriteByte(Convert.ToByte(char.Parse(strChar)));
					}
					catch
					{
					}
					intPos ++;
				}
			}
			return ms.ToArray();
		}
		//--------------------------------------------------------------------------------
		private		void		SetupEncodeData()
		{
			// First every byte gets =XX in uppercase hex, then the printable characters from '!'
			// to '~' are mapped to themselves; space is not among them and keeps =20.
			for (int intCount = 0; intCount<= 255; intCount ++)
			{
				mstrEncoded[intCount] = "=" + intCount.ToString("X2");
			}
			// US-ASCII 문자 
			mstrEncoded['!'] = "!";
			mstrEncoded['\"'] = "\"";
			mstrEncoded['#'] = "#";
			mstrEncoded['$'] = "$";
			mstrEncoded['%'] = "%";
			mstrEncoded['&'] = "&";
			mstrEncoded['\''] = "'";
			mstrEncoded['('] = "(";
			mstrEncoded[')'] = ")";
			mstrEncoded['*'] = "*";
			mstrEncoded['+'] = "+";
			mstrEncoded[','] = ",";
			mstrEncoded['-'] = "-";
			mstrEncoded['.'] = ".";
			mstrEncoded['/'] = "/";
			mstrEncoded['0'] = "0";
			mstrEncoded['1'] = "1";
			mstrEncoded['2'] = "2";
			mstrEncoded['3'] = "3";
			mstrEncoded['4'] = "4";
			mstrEncoded['5'] = "5";
			mstrEncoded['6'] = "6";
			mstrEncoded['7'] = "7";
			mstrEncoded['8'] = "8";
			mstrEncoded['9'] = "9";
			mstrEncoded[':'] = ":";
			mstrEncoded[';'] = ";";
			mstrEncoded['<'] = "<";
			// '=' keeps its escape =3D because a bare '=' would start an escape sequence.
			mstrEncoded['='] = "=3D";
			mstrEncoded['>'] = ">";
			mstrEncoded['?'] = "?";
			mstrEncoded['@'] = "@";
			mstrEncoded['A'] = "A";
			mstrEncoded['B'] = "B";
			mstrEncoded['C'] = "C";
			mstrEncoded['D'] = "D";
			mstrEncoded['E'] = "E";
			mstrEncoded['F'] = "F";
			mstrEncoded['G'] = "G";
			mstrEncoded['H'] = "H";
			mstrEncoded['I'] = "I";
			mstrEncoded['J'] = "J";
			mstrEncoded['K'] = "K";
			mstrEncoded['L'] = "L";
			mstrEncoded['M'] = "M";
			mstrEncoded['N'] = "N";
			mstrEncoded['O'] = "O";
			mstrEncoded['P'] = "P";
			mstrEncoded['Q'] = "Q";
			mstrEncoded['R'] = "R";
			mstrEncoded['S'] = "S";
			mstrEncoded['T'] = "T";
			mstrEncoded['U'] = "U";
			mstrEncoded['V'] = "V";
			mstrEncoded['W'] = "W";
			mstrEncoded['X'] = "X";
			mstrEncoded['Y'] = "Y";
			mstrEncoded['Z'] = "Z";
			mstrEncoded['['] = "[";
			mstrEncoded['\\'] = "\\";
			mstrEncoded[']'] = "]";
			mstrEncoded['^'] = "^";
			mstrEncoded['_'] = "_";
			mstrEncoded['`'] = "`";
			mstrEncoded['a'] = "a";
			mstrEncoded['b'] = "b";
			mstrEncoded['c'] = "c";
			mstrEncoded['d'] = "d";
			mstrEncoded['e'] = "e";
			mstrEncoded['f'] = "f";
			mstrEncoded['g'] = "g";
			mstrEncoded['h'] = "h";
			mstrEncoded['i'] = "i";
			mstrEncoded['j'] = "j";
			mstrEncoded['k'] = "k";
			mstrEncoded['l'] = "l";
			mstrEncoded['m'] = "m";
			mstrEncoded['n'] = "n";
			mstrEncoded['o'] = "o";
			mstrEncoded['p'] = "p";
			mstrEncoded['q'] = "q";
			mstrEncoded['r'] = "r";
			mstrEncoded['s'] = "s";
			mstrEncoded['t'] = "t";
			mstrEncoded['u'] = "u";
			mstrEncoded['v'] = "v";
			mstrEncoded['w'] = "w";
			mstrEncoded['x'] = "x";
			mstrEncoded['y'] = "y";
			mstrEncoded['z'] = "z";
			mstrEncoded['{'] = "{";
			mstrEncoded['|'] = "|";
			mstrEncoded['}'] = "}";
			mstrEncoded['~'] = "~";
		}
		//--------------------------------------------------------------------------------
	}
}
