using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using Alleza.Tool;

namespace Alleza.Mail
{
	/// <summary>
	/// Tools for analysis of email messages
	/// </summary>
	public class AstMailMessageAnalyzeTool
	{

		private const string CRLF="\r\n";

		/// <summary>
		/// Initialization
		/// </summary>
		public AstMailMessageAnalyzeTool()
		{
		}


		/// <summary>
		/// Return the name of the extended header.
		/// </summary>
		/// <param name="header">Extended header</param>
		/// <returns>Header name</returns>
		public static string GetHeaderName(string header)
		{
			string strRet="";
			
			int intSeparator;
			// Splits at the first colon, so "X-A: b:c" has the name "X-A". A header without a
			// colon gives "".
			intSeparator=header.IndexOf(":");
			if(intSeparator>=0)
			{
				strRet=header.Substring(0,intSeparator);
			}
			
			return strRet;
		}
			
		/// <summary>
		/// Return the value of the extended header.
		/// </summary>
		/// <param name="header">Extended header</param>
		/// <returns>Header value</returns>
		public static string GetHeaderValue(string header)
		{
			string strRet="";
			
			int intSeparator;
			intSeparator=header.IndexOf(":");
			if(intSeparator>=0)
			{
				strRet=header.Substring(intSeparator+1);
				strRet=strRet.Trim();
				// The value is trimmed before encoded words are decoded.
				strRet=AstMailMessageAnalyzeTool.ConvertToDecodedHeader(strRet);
			}
			
			return strRet;
		}
		
		/// <summary>
		/// Get the value of the parameter of the extended header.
		/// </summary>
		/// <param name="header">Extended header</param>
		/// <param name="parameterName">Name of the parameter</param>
		/// <returns>Parameter value</returns>
		public static string GetParameterValue(string header,string parameterName)
		{
			string strRet="";
			
			// parameterName is inserted into the pattern unescaped, and matching is
			// case-insensitive. The quoted form is tried first so that a ';' inside quotes stays
			// in the value.
			string strPattern="(?i)"+parameterName+"\\s*=\\s*\".+?\"";
			Regex re=new Regex(strPattern);
			Match m;
			m=re.Match(header);
			
			if(m.Success)
			{
				// Skips the name and the '=', then trims whitespace and quotes below. For example,
				// boundary = "abc" gives abc.
				strRet=m.Value.Substring(m.Value.IndexOf('=')+1);
			}
			else
			{
				strPattern="(?i)"+parameterName+"\\s*=\\s*[^;\\r\\n]+";
				re=new Regex(strPattern);
				m=re.Match(header);
				if(m.Success)
				{
					strRet=m.Value.Substring(m.Value.IndexOf('=')+1);
				}
				
			}
			

			strRet=strRet.Trim();
			strRet=strRet.Trim(new char[]{'"'});
			return strRet;

		}

		/// <summary>
		/// Extract strings conformed to RFC from string includes date. 
		/// (No weekday name required & day/time required etc.)
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Text conformed to RFC</returns>
		public static string GetRfcDateText(string srcText)
		{
			// Returns the first date-like substring, or "" when none is found. For example,
			// "Received; 5 Mar 2014 10:20 +0900 x" gives "5 Mar 2014 10:20 +0900".
			string strPattern=@"(?i)((Mon|Tue|Wed|Thu|Fri|Sat|Sun),\s+)?"
				+@"\d{1,2}\s+(Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)\s+"
				+@"(\d{4}|\d{2})\s+\d{2}:\d{2}(:\d{2})?(\s+((GMT|UT|JST)|((\+|-)(\d{4}|\d{2}))))?";
			Regex re=new Regex(strPattern);
			Match m=re.Match(srcText);
			return m.Value;
		}
			
		/// <summary>
		/// Convert the text to the style that can be used as the 'encoding' word.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <param name="enc">Encoding used for conversion</param>
		/// <returns>Converted text</returns>
		public static string ConvertToEncodedHeader(string srcText,System.Text.Encoding enc)
		{
			string strWork="";

			// Pure ASCII passes through unchanged. Otherwise the whole text becomes one B encoded
			// word, "=?charset?B?...?=", with no splitting for line length.
			if(IsAsciiCharOnly(srcText))
			{
				strWork=srcText;
			}
			else
			{
				byte[] bytSrc;

				bytSrc=enc.GetBytes(srcText);
				strWork="=?"+enc.WebName+"?B?"+Convert.ToBase64String(bytSrc)+"?=";
			}
			
			return strWork;
		}

		/// <summary>
		/// Convert from the style that can be used as the 'encoding' word to the normal text.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Converted text</returns>
		public static string ConvertToDecodedHeader(string srcText)
		{
			// Every encoded word is replaced in turn. Any failure, such as bad base64 or an
			// unknown charset, returns the whole original text undecoded.
			if(srcText=="") return "";
			string strRet=srcText;
		

			string strPattern=@"(?i)=\?.+?\?(b|q)\?.+?\?=";
			Regex re=new Regex(strPattern);
			MatchCollection mc;
			mc=re.Matches(srcText);
			
			try
			{

				for(int i=0;i<mc.Count;i++)
				{
					string strWord;
					string strPlain;
					byte[] bytResult=null;

					//--- Obtain dividend word. ---
					strWord=mc[i].Value;
				
					//--- Obtain Charset and class (B or Q). ---
					string strHeaderPattern=@"(?i)=\?.+?\?(b|q)\?";
					Regex re2=new Regex(strHeaderPattern);
					string strHeader;
					strHeader=re2.Match(strWord).Value;
					string strCharset;
					string strClass;
					strCharset=strHeader.Split(new char[]{'?'})[1];
					strClass=strHeader.Split(new char[]{'?'})[2];
					//--- Obtain string without a header. ---
					int startIndex=strHeader.Length;
					// The -2 drops the trailing "?=".
					int length=strWord.Length-strHeader.Length-2;
					strPlain=strWord.Substring(startIndex,length);


					if(strClass.ToLower()=="b")//base 64
					{
						bytResult=Convert.FromBase64String(strPlain);
					}
					else //quoted printable
					{
						// In Q encoding '_' stands for a space, so it is replaced before the =XX
						// escapes are decoded.
						strPlain=strPlain.Replace("_"," ");
						AstQuotedPrintable cls=new AstQuotedPrintable();
						bytResult=cls.DecodeToBytes(strPlain);
					}

					string strDecoded=System.Text.Encoding.GetEncoding(strCharset).GetString(bytResult);

					strRet=strRet.Replace(strWord,strDecoded);

				}

			}
			catch
			{
				strRet=srcText;
			}
			
			return strRet;
		}

		/// <summary>
		/// Convert the email account display text to the text that can be used in the email message.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <param name="enc">Encoding used for conversion</param>
		/// <returns>Converted text</returns>
		public static string ConvertToEncodedAddressText(string srcText,System.Text.Encoding enc)
		{
			string strRet="";


			string[] strArray=ConvertToAddressCommentArray(srcText);
			// Empty text has no entries and gives "".
			if(strArray==null)
			{
				return strRet;
			}


			string strPattern="\".*?\"|\\(.*?\\)";
			Regex re=new Regex(strPattern);
			MatchCollection mc=re.Matches(srcText);

			string strStandIn1;//'<'の代わりの文字列
			string strStandIn2;//'>'の代わりの文字列
				
			strStandIn1=Guid.NewGuid().ToString();
			strStandIn2=Guid.NewGuid().ToString();

			for(int j=0;j<mc.Count;j++)
			{
				string strWork;

				strWork=mc[j].Value;
				strWork=strWork.Replace("<",strStandIn1);
				strWork=strWork.Replace(">",strStandIn2);
					
				for(int k=0;k<strArray.Length;k++)
				{
					strArray[k]=strArray[k].Replace(mc[j].Value,strWork);
				}
			}



			for(int i=0;i<strArray.Length;i++)
			{

				string strPattern2="<.*?>";
				Regex re2=new Regex(strPattern2);
				Match m2=re2.Match(strArray[i]);
				if(m2.Success)
				{
					int intIndex=strArray[i].IndexOf(m2.Value);

					string strDisp=strArray[i].Substring(0,intIndex);

					strDisp=strDisp.Trim();

					//--- Return. ---

					strDisp=strDisp.Replace(strStandIn1,"<");
					strDisp=strDisp.Replace(strStandIn2,">");
					
					if(!IsAsciiCharOnly(strDisp))
					{
						strDisp=ConvertToEncodedHeader(strDisp,enc);
					}
					// Output form is "display <addr>". Quotes from the input remain part of the
					// display text.
					strRet=strRet+strDisp+" "+m2.Value;
				}
				else
				{
					string strPattern3=@"\(.*?\)";
					Regex re3=new Regex(strPattern3);
					Match m3=re3.Match(strArray[i]);
					if(m3.Success)
					{
						int intParenIndex=strArray[i].IndexOf(m3.Value);
						string strAddress;
						// Handles both "(name) addr" and "addr (name)", and always emits "addr
						// (name)".
						if(intParenIndex==0)
						{
							strAddress=strArray[i].Substring(m3.Value.Length).Trim();
						}
						else
						{
							strAddress=strArray[i].Substring(0,intParenIndex).Trim();
						}
						string strName;
						strName=strArray[i].Substring(intParenIndex,m3.Value.Length);
						strName=strName.Trim(new char[]{'(',')'});
						strName=strName.Replace(strStandIn1,"<");
						strName=strName.Replace(strStandIn2,">");
					
						if(!IsAsciiCharOnly(strName))
						{
							strName=ConvertToEncodedHeader(strName,enc);
						}
						strRet=strRet+strAddress+" ("+strName+")";

					}
					else
					{
						strRet+=strArray[i];
					}

				}
					

				if(i<strArray.Length-1)
				{
					// Entries are joined with a comma, then CRLF and a space, which makes a folded
					// header line.
					strRet+=(","+CRLF+" ");
				}
			}

			return strRet;
		}

		/// <summary>
		/// Convert the text so that the first '.' doesn't disappear.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Converted text</returns>
		public static string ConvertToSingleDotStart(string srcText)
		{
			string strRet=srcText;

			// Reverses ConvertToDoubleDotStart: a leading ".." and any ".." after CRLF become one
			// dot.
			if(strRet.StartsWith(".."))
			{
				strRet=strRet.Substring(1);
			}
			
			strRet=strRet.Replace("\r\n..","\r\n.");
			
			
			return strRet;
		}


			
		/// <summary>
		/// Convert the text so that the '.' gets preserved.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Converted text</returns>
		public static string ConvertToDoubleDotStart(string srcText)
		{
			string strRet=srcText;
			
			// Text without any dot is returned with its line endings untouched.
			if(strRet.IndexOf(".")>=0)
			{
				if(strRet.StartsWith("."))
				{
					strRet="."+strRet;
				}
			

				// CRLF, bare LF and bare CR are all first normalized to CR, so every line start is
				// seen. The output therefore always uses CRLF. For example, "a\n.b" becomes
				// "a\r\n..b".
				strRet=strRet.Replace(CRLF,"\r");
				strRet=strRet.Replace("\n","\r");
				strRet=strRet.Replace("\r.","\r..");
				strRet=strRet.Replace("\r",CRLF);
			}

			return strRet;
		}

		/// <summary>
		/// Delete the CR/LF at the end of the text.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Text without a return mark</returns>
		public static string TrimEndCRLF(string srcText)
		{
			string strRet=srcText;
			// Removes any number of trailing CRLF pairs. For example, "a\r\n\r\n" becomes "a".
			while(strRet.EndsWith(CRLF))
			{
				strRet=strRet.TrimEnd(new char[]{'\n'});
				strRet=strRet.TrimEnd(new char[]{'\r'});
			}

			return strRet;

		}

		/// <summary>
		/// Return the header to one line.
		/// </summary>
		/// <param name="srcText">Original string</param>
		/// <returns>Converted string</returns>
		public static string ConvertToSingleLineHeader(string srcText)
		{
			string strRet=srcText;

			// Unfolds continuation lines that start with a space or tab, dropping the fold
			// whitespace as well.
			strRet=strRet.Replace("\r\n ","");
			strRet=strRet.Replace("\r\n\t","");
			
			return strRet;
		}
		
		/// <summary>
		/// Convert the HTML to the normal text.
		/// </summary>
		/// <param name="srcHTML">Original HTML</param>
		/// <returns>Normal text</returns>
		public static string ConvertHtmlToNormalText(string srcHTML)
		{
			string strHTML=srcHTML;

			
			//--- Preprocessing ---
			strHTML=strHTML.Replace(CRLF,"");
			strHTML=strHTML.Replace("\r","");
			strHTML=strHTML.Replace("\n","");


			//--- If there are two or more half widths, leave one. ---
			string strPattern=@"\s{2,}";
			Regex re=new Regex(strPattern);
			strHTML=re.Replace(strHTML," ");


			string strPattern2="<.*?>";
			Regex re2=new Regex(strPattern2);
			MatchCollection mc;
			// Tags are collected before "</td>" is replaced, but each replacement below acts on
			// every occurrence of that tag text.
			mc=re2.Matches(strHTML);
			
			
			//--- Tab is put in place of </td> is there. ---
			strHTML=strHTML.Replace("</td>","\t");
			

			for(int i=0;i<mc.Count;i++)
			{
				// Only bare tags match here. "<br/>" or "<p class=x>" are removed without
				// producing a line break.
				switch(mc[i].Value.ToLower())
				{
					case "<br>":
					case "<p>":
					case "</p>":
					case "<div>":
					case "</div>":
					case "</tr>":
					case "<li>":
						//--- Replace with CRLF. ---
						strHTML=strHTML.Replace(mc[i].Value,CRLF);
						break;
					default:
						strHTML=strHTML.Replace(mc[i].Value,"");
						break;
				}
			}

			// Entities are decoded last, so a decoded "&lt;" is never taken for a tag.
			strHTML=HttpUtility.HtmlDecode(strHTML);

	

			return strHTML;
			

		}

		/// <summary>
		/// Break the address into array.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Array</returns>
		public static string[] ConvertToAddressCommentArray(string srcText)
		{
			// Empty input returns null, not an empty array.
			string[] strRet=null;

			//=== Obtain ===
			if(srcText!="")
			{
				

				//--- First, extract the comment attached to ', ' and replace and protect it. ---
				//--- This is to specifically prevent become a hindrance when dividing an address. ---
			

				string strPattern="\".*?\"";
				Regex re=new Regex(strPattern);
				MatchCollection mc;
				mc=re.Matches(srcText);

				// Commas inside quoted display names are protected with a GUID before the split,
				// so "\"Doe, J\" <j@x>" stays one entry.
				string strStandIn=Guid.NewGuid().ToString();
			
				int i;
				for(i=0;i<mc.Count;i++)
				{
					string strWork;

					strWork=mc[i].Value;
					strWork=strWork.Replace(",",strStandIn);
				
					srcText=srcText.Replace(mc[i].Value,strWork);
				}



				string[] strWorkArray;
				strWorkArray=srcText.Split(new char[]{','});

				//--- Replace back the protected ', '. ---
				for(i=0;i<strWorkArray.Length;i++)
				{
					string strWork;
					strWork=strWorkArray[i].Trim();
					strWork=strWork.Replace(strStandIn,",");

					strWorkArray[i]=strWork;
				}



				strRet=strWorkArray;
			}
			
			return strRet;
		}

		/// <summary>
		/// Break the header text into its header lines.
		/// </summary>
		/// <param name="srcText">Header text</param>
		/// <returns>Array of header lines</returns>
		public static string[] ConvertToHeaderArray(string srcText)
		{
			// Empty input returns null, as ConvertToAddressCommentArray does. A folded line (one
			// starting with a space or tab) stays in its header's element with its CRLF, so the
			// element can be unfolded with ConvertToSingleLineHeader or sent again as it is.
			if(srcText=="")
			{
				return null;
			}

			System.Collections.ArrayList alHeaders=new System.Collections.ArrayList();
			string[] strLines=srcText.Split(new string[]{CRLF},StringSplitOptions.None);

			for(int i=0;i<strLines.Length;i++)
			{
				if(strLines[i]=="")
				{
					continue;
				}
				if((strLines[i].StartsWith(" ")||strLines[i].StartsWith("\t"))&&alHeaders.Count>0)
				{
					alHeaders[alHeaders.Count-1]=(string)alHeaders[alHeaders.Count-1]+CRLF+strLines[i];
				}
				else
				{
					alHeaders.Add(strLines[i]);
				}
			}

			return (string[])alHeaders.ToArray(typeof(string));
		}

		/// <summary>
		/// Return the array of email account from the target text.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Mail address array</returns>
		public static string[] GetMailAddressArray(string srcText)
		{
			string[] strRet=null;


			// Returns every address-like match in order, or null when none is found.
			string strPattern=@"[\w.-]+\@([\w-]+\.)+\w+";
			Regex re=new Regex(strPattern);
			MatchCollection mc;
			mc=re.Matches(srcText);

			int intCount=mc.Count;
			if(intCount>0)
			{

				strRet=new string[intCount];
				for(int i=0;i<intCount;i++)
				{
					strRet[i]=mc[i].Value;
				}
			}
			
			
			return strRet;

		}
		
		/// <summary>
		/// Check whether the entire text is email account.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>True if email account is detected; Otherwise false.</returns>
		public static bool IsMailAddress(string srcText)
		{
			bool bRet=false;

			string strPattern=@"[\w.-]+\@([\w-]+\.)+\w+";
			Regex re=new Regex(strPattern);
			Match m=re.Match(srcText);
			if(m.Success)
			{
				if(m.Value.Length==srcText.Length)
				{
					bRet=true;
				}
			}

			
			return bRet;

		}

		/// <summary>
		/// Check whether the text contains only the ASCII character.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>True if the text is only ASCII character; Else false</returns>
		public static bool IsAsciiCharOnly(string srcText)
		{
			bool bRet=true;
		
			for(int i=0;i<srcText.Length;i++)
			{
				// Tests UTF-16 code units. Any char above 127, including surrogate halves, counts
				// as non-ASCII. An empty string gives true.
				int charvalue=char.Parse(srcText.Substring(i,1));
				if(charvalue>127) //0x7f
				{
					bRet=false;
					break;
				}
			}


			return bRet;
		}

		/// <summary>
		/// Convert the file specified in the path to the text encoded in Base 64.
		/// </summary>
		/// <param name="filePath">File path</param>
		/// <returns>Converted text</returns>
		public static string ConvertToBase64String(string filePath)
		{
			// A missing file gives "", which callers treat as "nothing to attach".
			if(!System.IO.File.Exists(filePath))
			{
				return "";
			}


			string strReturn="";
			byte[] bytFileContents=null;


			System.Text.StringBuilder sblReturn=new System.Text.StringBuilder(1048576/*1MB*/);


			System.IO.FileStream fs=new System.IO.FileStream(filePath,System.IO.FileMode.Open,System.IO.FileAccess.Read);
			System.IO.BinaryReader br=new System.IO.BinaryReader(fs);

			try
			{
				bytFileContents=br.ReadBytes((int)(fs.Length));
				br.Close();
				fs.Close();
			}
			catch{}



			strReturn=System.Convert.ToBase64String(bytFileContents);



			// Splits the output into 76-character lines joined by CRLF, with no CRLF after the
			// last line. For example, 100 characters become 76 + CRLF + 24.
			for(int i=0;i<strReturn.Length;i+=76)
			{
				int intLength=76;
				if(strReturn.Length-i<76)
				{
					intLength=strReturn.Length-i;
					sblReturn.Append(strReturn.Substring(i,intLength));
				}
				else
				{
					sblReturn.Append(strReturn.Substring(i,intLength)+CRLF);
				}
			}


			fs=null;
			br=null;
			strReturn="";
			bytFileContents=null;
			System.GC.Collect();

			return sblReturn.ToString();
		}

		/// <summary>
		/// Return the string of SHA-1 of the binary.
		/// </summary>
		/// <param name="srcValue">Original binary</param>
		/// <returns>SHA-1 string</returns>
		public static string GetHashString(byte[] srcValue)
		{
			if(srcValue==null)
			{
				return "";
			}

			StringBuilder sblDest=new StringBuilder();

			System.Security.Cryptography.SHA1Managed sha1=new System.Security.Cryptography.SHA1Managed();
			byte[] bytHashResult=sha1.ComputeHash(srcValue);

			for(int i=0;i<bytHashResult.Length;i++)
			{
				// Two lowercase hex digits per byte. SHA-1 gives 20 bytes, which is 40 characters.
				sblDest.Append(bytHashResult[i].ToString("x2"));
			}

			return sblDest.ToString();
		}

		/// <summary>
		/// Return the string of SHA-1 of the text.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <param name="enc">Encoding when original text becomes binary data</param>
		/// <returns>SHA-1 string</returns>
		public static string GetHashString(string srcText,System.Text.Encoding enc)
		{

			string strRet="";
			byte[] bytSrc=null;

			try
			{
				// Any exception from encoding or hashing is swallowed and yields "".
				bytSrc=enc.GetBytes(srcText);
				strRet=GetHashString(bytSrc);
			}
			catch
			{

			}

			return strRet;
		}

		/// <summary>
		/// Return the string of SHA-1 of the file.
		/// </summary>
		/// <param name="path">Path of the file</param>
		/// <returns>SHA-1 string</returns>
		public static string GetFileHashString(string path)
		{
			if(!System.IO.File.Exists(path))
			{
				return "";
			}


			StringBuilder sblDest=new StringBuilder();

			System.Security.Cryptography.SHA1Managed sha1=new System.Security.Cryptography.SHA1Managed();
			byte[] bytHashResult=null;
			string strFileHash="";

			System.IO.StreamReader sr;
			sr=new System.IO.StreamReader(path);

			try
			{
				// Hashes the raw file bytes through the base stream, so the reader's text decoding
				// plays no part.
				bytHashResult=sha1.ComputeHash(sr.BaseStream);

				for(int i=0;i<bytHashResult.Length;i++)
				{
					sblDest.Append(bytHashResult[i].ToString("x2"));
				}
				strFileHash=sblDest.ToString();
			}
			catch
			{

			}

			sr.Close();
			sr=null;
			System.GC.Collect();

			return strFileHash;
		}


		/// <summary>
		/// Return the text escaped to make it available as regular expression.
		/// </summary>
		/// <param name="srcText">Original text</param>
		/// <returns>Converted text</returns>
		public static string GetEscapedRegexText(string srcText)
		{
			string strRet=srcText;
			// Backslash must be escaped first. Done later, it would double the backslashes added
			// by the other escapes.
			strRet=strRet.Replace(@"\",@"\\");
			strRet=strRet.Replace(@"+",@"\+");
			strRet=strRet.Replace(@"*",@"\*");
			strRet=strRet.Replace(@"?",@"\?");
			strRet=strRet.Replace(@".",@"\.");
			strRet=strRet.Replace(@"|",@"\|");
			strRet=strRet.Replace(@"$",@"\$");
			strRet=strRet.Replace(@"^",@"\^");
			strRet=strRet.Replace(@"(",@"\(");
			strRet=strRet.Replace(@")",@"\)");
			strRet=strRet.Replace(@"[",@"\[");
			strRet=strRet.Replace(@"]",@"\]");
			strRet=strRet.Replace(@"{",@"\{");
			strRet=strRet.Replace(@"}",@"\}");
			
			return strRet;
		}
	}
}
