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
			strSrc = strSrc.Replace(CRLF, "\r");
			strSrc = strSrc.Replace("\n", "\r");
			string[]	strs = strSrc.Split(new char[] {'\r'});
			for (int intCount = 0; intCount < strs.Length; intCount ++)
			{
				string	s = strs[intCount];
				byte[]	srcBytes = srcEncoding.GetBytes(s);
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
			StringBuilder	sbTemp1 = new StringBuilder();
			StringBuilder	sbTemp2 = new StringBuilder();
			for (int intCount = 0; intCount < srcBytes.Length; intCount ++)
			{
				sbTemp2.Append(mstrEncoded[srcBytes[intCount]]);
			}
			string	src = sbTemp2.ToString();
			if (src.Length > 76)
			{
				int	intLimit = src.Length;
				int	intIndex = 0;
				while (intIndex < intLimit)
				{
					int	intLen = 0;
					if (intLimit - intIndex > 76)
					{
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
					sbTemp1.Append(strDest);
					intIndex += intLen;
					if (intIndex < intLimit)
					{
						sbTemp1.Append("="+CRLF);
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
					sbTemp1.Append(strDest);
				}
			}
			return sbTemp1.ToString();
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
						strHex = strTemp.Substring(intPos + 1, 2);
						ms.WriteByte(Convert.ToByte(strHex, 16));
					}
					catch
					{
						try
						{
							string	strTemp1 = strTemp.Substring(intPos, 3);
							byte[]	btTemp1 = System.Text.Encoding.ASCII.GetBytes(strTemp1);
							ms.Write(btTemp1, 0, btTemp1.Length);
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
						string	strTemp1 = strTemp.Substring(intPos, 1);
						ms.WriteByte(Convert.ToByte(char.Parse(strTemp1)));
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
			for (int intCount = 0; intCount<= 255; intCount ++)
			{
				mstrEncoded[intCount] = "=" + intCount.ToString("X2");
			}
			// US-ASCII 문자 
			mstrEncoded[((byte)'!')] = "!";
			mstrEncoded[((byte)'\"')] = "\"";
			mstrEncoded[((byte)'#')] = "#";
			mstrEncoded[((byte)'$')] = "$";
			mstrEncoded[((byte)'%')] = "%";
			mstrEncoded[((byte)'&')] = "&";
			mstrEncoded[((byte)'\'')] = "'";
			mstrEncoded[((byte)'(')] = "(";
			mstrEncoded[((byte)')')] = ")";
			mstrEncoded[((byte)'*')] = "*";
			mstrEncoded[((byte)'+')] = "+";
			mstrEncoded[((byte)',')] = ",";
			mstrEncoded[((byte)'-')] = "-";
			mstrEncoded[((byte)'.')] = ".";
			mstrEncoded[((byte)'/')] = "/";
			mstrEncoded[((byte)'0')] = "0";
			mstrEncoded[((byte)'1')] = "1";
			mstrEncoded[((byte)'2')] = "2";
			mstrEncoded[((byte)'3')] = "3";
			mstrEncoded[((byte)'4')] = "4";
			mstrEncoded[((byte)'5')] = "5";
			mstrEncoded[((byte)'6')] = "6";
			mstrEncoded[((byte)'7')] = "7";
			mstrEncoded[((byte)'8')] = "8";
			mstrEncoded[((byte)'9')] = "9";
			mstrEncoded[((byte)':')] = ":";
			mstrEncoded[((byte)';')] = ";";
			mstrEncoded[((byte)'<')] = "<";
			mstrEncoded[((byte)'=')] = "=3D";
			mstrEncoded[((byte)'>')] = ">";
			mstrEncoded[((byte)'?')] = "?";
			mstrEncoded[((byte)'@')] = "@";
			mstrEncoded[((byte)'A')] = "A";
			mstrEncoded[((byte)'B')] = "B";
			mstrEncoded[((byte)'C')] = "C";
			mstrEncoded[((byte)'D')] = "D";
			mstrEncoded[((byte)'E')] = "E";
			mstrEncoded[((byte)'F')] = "F";
			mstrEncoded[((byte)'G')] = "G";
			mstrEncoded[((byte)'H')] = "H";
			mstrEncoded[((byte)'I')] = "I";
			mstrEncoded[((byte)'J')] = "J";
			mstrEncoded[((byte)'K')] = "K";
			mstrEncoded[((byte)'L')] = "L";
			mstrEncoded[((byte)'M')] = "M";
			mstrEncoded[((byte)'N')] = "N";
			mstrEncoded[((byte)'O')] = "O";
			mstrEncoded[((byte)'P')] = "P";
			mstrEncoded[((byte)'Q')] = "Q";
			mstrEncoded[((byte)'R')] = "R";
			mstrEncoded[((byte)'S')] = "S";
			mstrEncoded[((byte)'T')] = "T";
			mstrEncoded[((byte)'U')] = "U";
			mstrEncoded[((byte)'V')] = "V";
			mstrEncoded[((byte)'W')] = "W";
			mstrEncoded[((byte)'X')] = "X";
			mstrEncoded[((byte)'Y')] = "Y";
			mstrEncoded[((byte)'Z')] = "Z";
			mstrEncoded[((byte)'[')] = "[";
			mstrEncoded[((byte)'\\')] = "\\";
			mstrEncoded[((byte)']')] = "]";
			mstrEncoded[((byte)'^')] = "^";
			mstrEncoded[((byte)'_')] = "_";
			mstrEncoded[((byte)'`')] = "`";
			mstrEncoded[((byte)'a')] = "a";
			mstrEncoded[((byte)'b')] = "b";
			mstrEncoded[((byte)'c')] = "c";
			mstrEncoded[((byte)'d')] = "d";
			mstrEncoded[((byte)'e')] = "e";
			mstrEncoded[((byte)'f')] = "f";
			mstrEncoded[((byte)'g')] = "g";
			mstrEncoded[((byte)'h')] = "h";
			mstrEncoded[((byte)'i')] = "i";
			mstrEncoded[((byte)'j')] = "j";
			mstrEncoded[((byte)'k')] = "k";
			mstrEncoded[((byte)'l')] = "l";
			mstrEncoded[((byte)'m')] = "m";
			mstrEncoded[((byte)'n')] = "n";
			mstrEncoded[((byte)'o')] = "o";
			mstrEncoded[((byte)'p')] = "p";
			mstrEncoded[((byte)'q')] = "q";
			mstrEncoded[((byte)'r')] = "r";
			mstrEncoded[((byte)'s')] = "s";
			mstrEncoded[((byte)'t')] = "t";
			mstrEncoded[((byte)'u')] = "u";
			mstrEncoded[((byte)'v')] = "v";
			mstrEncoded[((byte)'w')] = "w";
			mstrEncoded[((byte)'x')] = "x";
			mstrEncoded[((byte)'y')] = "y";
			mstrEncoded[((byte)'z')] = "z";
			mstrEncoded[((byte)'{')] = "{";
			mstrEncoded[((byte)'|')] = "|";
			mstrEncoded[((byte)'}')] = "}";
			mstrEncoded[((byte)'~')] = "~";
		}
		//--------------------------------------------------------------------------------
	}
}
