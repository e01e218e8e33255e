/*
 * Splits an email-format text at its first blank line into a header part and a body part, parses
 * the header into named fields and parameters, and decodes the body by its
 * Content-Transfer-Encoding and charset. The outer reader's Analyze runs from the constructor, so
 * all results exist once construction returns. AstHeader is built before AstBody because the body
 * takes the header's Content-Type, Content-Transfer-Encoding and Content-Disposition values as
 * inputs. For a multipart body, AstBody cuts the text at the boundary delimiters and builds a new
 * AstMailMessageReader for each part, so nested multiparts are parsed recursively.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Alleza.Tool;

namespace Alleza.Mail
{
	/// <summary>
	/// AstMailMessageReaderクラスは、AstMailMessageReaderのインスタンスを作成し、
	/// そのメソッドを利用して電子メール形式のテキストを解析するための、プロパティ、
	/// メソッドを提供します。
	/// </summary>
	public class AstMailMessageReader
	{
		/// <summary>メールメッセージの改行に使う文字コード。</summary>
		private const string CRLF = "\r\n";

		/// <summary>メールメッセージ内の最大配列数。</summary>
		private const int PARTS_MAX_COUNT = 1024;

		/// <summary>
		/// 解析するメッセージを格納します。
		/// </summary>
		private string				mstrSrcMessage = "";

		/// <summary>
		/// メールメッセージの解析に使われるデフォルトの文字エンコードを格納するフィールド。
		/// </summary>
		private System.Text.Encoding mEnc = System.Text.Encoding.ASCII;

		/// <summary>
		/// メールメッセージのヘッダとして解析した結果のAstHeaderクラスのインスタンスを格納します。
		/// </summary>
		private AstHeader			mclsHeader;
		/// <summary>
		/// メールメッセージの本文として解析した結果のAstBodyクラスのインスタンスを格納します。
		/// </summary>
		private AstBody				mclsBody;
		
		/// <summary>
		/// AstMailMessageReaderのインスタンスを初期化します。
		/// </summary>
		/// <param name="srcMessage">解析するテキストを指示します。</param>
		/// <param name="defaultEncoding">解析するメールメッセージ中の文字エンコードのデフォルト値を指示します。</param>
		public AstMailMessageReader(string srcMessage, System.Text.Encoding defaultEncoding)
		{
			// Analyze reads both fields, so they must be set before it runs. srcMessage must not
			// be null, because Analyze calls IndexOf on it. Every path of Analyze assigns both
			// mclsHeader and mclsBody, so Header and Body are non-null after construction.
			this.mstrSrcMessage = srcMessage;
			this.mEnc = defaultEncoding;
			this.Analyze();
		}

		/// <summary>
		/// AstMailMessageReaderのインスタンスを初期化します。
		/// </summary>
		/// <param name="srcMessage">解析するテキストを指示します。</param>
		public AstMailMessageReader(string srcMessage)
		{
			// Same as the two-argument constructor, with ASCII as the fallback encoding for
			// headers and bodies that lack a usable charset.
			this.mstrSrcMessage = srcMessage;
			this.mEnc = System.Text.Encoding.ASCII;
			this.Analyze();
		}

		/// <summary>
		/// 解析する元のメッセージを取得します。
		/// </summary>
		public string SrcMessage
		{
			get { return this.mstrSrcMessage; }
		}

		/// <summary>
		/// メールメッセージのヘッダの解析結果を取得します。
		/// </summary>
		public AstHeader Header
		{
			get { return this.mclsHeader; }
		}

		/// <summary>
		/// メールメッセージの本文の解析結果を取得します。
		/// </summary>
		public AstBody Body
		{
			get { return this.mclsBody; }
		}

		/// <summary>
		/// メールメッセージを解析します。
		/// </summary>
		private void Analyze()
		{
			// An empty message yields an empty AstHeader and AstBody rather than nulls, so callers
			// can read Header.From or Body.DisplayText without checking for null.
			if (this.mstrSrcMessage == "")
			{
				mclsHeader = new AstHeader("", mEnc);
				mclsBody = new AstBody("", "", "", "", mEnc);
				return;
			}
			string strHeader = "";
			string strBody = "";
			// メッセージの中の最初に現れるヘッダ部と本文を区切る空行
			// を探すため、＜CRLF＞＜CRLF＞の文字列がないかを探しにいき、
			// 無い場合は、メッセージ全体をヘッダとして扱います。
			int intPos = this.mstrSrcMessage.IndexOf(CRLF + CRLF);
			// A message that starts with the blank line (intPos 0) has an empty header.
			if (intPos >= 0)
			{
				// ヘッダ部分と本文部分とを切り分けます。
				strHeader = this.mstrSrcMessage.Substring(0, intPos);
				// The +4 skips the four characters of the two CRLF pairs that form the blank line.
				// Example: "Subject: a\r\n\r\nbody" has intPos 10, so the header is "Subject: a"
				// and the body starts at index 14 with "body".
				strBody = this.mstrSrcMessage.Substring(intPos + 4);
				// The header is parsed first because its content-type, transfer-encoding and
				// disposition values decide how the body is decoded or split into parts.
				mclsHeader = new AstHeader(strHeader, mEnc);
				mclsBody = new AstBody(strBody, 
					mclsHeader.Content_Type, 
					mclsHeader.Content_Transfer_Encoding,
					mclsHeader.Content_Disposition,
					mEnc);
			}
			else
			{
				// With no blank line, the whole text is treated as header and the body gets empty
				// inputs, so no body decoding happens.
				mclsHeader = new AstHeader(this.mstrSrcMessage, mEnc);
				mclsBody = new AstBody("", "", "", "", mEnc);
			}
		}

		/// <summary>
		/// 解析結果として、メールのメッセージのヘッダ部の解析結果を格納する
		/// プロパティやメソッドを提供します。
		/// </summary>
		public class AstHeader
		{
			/// <summary>メールのヘッダ部分の生のテキストを格納します。</summary>
			private string mstrSrcText = "";
			/// <summary>Fromの値を格納します。</summary>
			private string mstrFrom = "";
			/// <summary>Senderの値を格納します。</summary>
			private string mstrSender = "";
			/// <summary>Reply-Toの値を格納します。</summary>
			private string mstrReply_To = "";
			/// <summary>Toの値を格納します。</summary>
			private string mstrTo = "";
			/// <summary>Ccの値を格納します。</summary>
			private string mstrCc = "";
			/// <summary>Bccの値を格納します。</summary>
			private string mstrBcc = "";
			/// <summary>Subjectの値を格納します。</summary>
			private string mstrSubject = "";
			/// <summary>Dateの値を格納します。</summary>
			private string mstrDate = "";
			/// <summary>Message-Idの値を格納します。</summary>
			private string mstrMessage_Id = "";
			/// <summary>In-Reply-Toの値を格納します。</summary>
			private string mstrIn_Reply_To = "";
			/// <summary>Referencesの値を格納します。</summary>
			private string mstrReferences = "";
			/// <summary>Return-Pathの値を格納します。</summary>
			private string mstrReturn_Path = "";
			/// <summary>Receivedの値を格納します。</summary>
			private string[] mstrReceivedArray;
			/// <summary>MIME-Versionの値を格納します。</summary>
			private string mstrMIME_Version = "";
			/// <summary>Content-Typeの値を格納します。</summary>
			private string mstrContent_Type = "";
			/// <summary>Content-Transfer-Encodingの値を格納します。</summary>
			private string mstrContent_Transfer_Encoding = "";
			/// <summary>Content-Dispositionの値を格納します。</summary>
			private string mstrContent_Disposition = "";
			/// <summary>全てのヘッダ行を格納します。</summary>
			private string[] mstrHeaderArray;
			/// <summary>Receivedのうちの一番後ろにあるものの日付を格納します。</summary>
			private string mstrLastReceivedDate = "";
			/// <summary>Content-Typeのcharsetの値を格納します。</summary>
			private string mstrCharSet = "";
			/// <summary>Content-Typeのboundaryの値を格納します。</summary>
			private string mstrBoundary = "";
			/// <summary>Content-Dispositionのfilenameの値を格納します。</summary>
			private string mstrFileName = "";
			/// <summary>デフォルトの文字エンコードを格納する。</summary>
			/// <remarks>
			/// CharSetプロパティで示される文字エンコードで解析できない
			/// 場合に使用されます。
			/// </remarks>
			private System.Text.Encoding mDefaultEncoding = System.Text.Encoding.ASCII;
			/// <summary>CharSetプロパティで示された文字エンコードを格納する。</summary>
			private System.Text.Encoding mCharSetEncoding = System.Text.Encoding.ASCII;

			/// <summary>
			/// AstHeaderのインスタンスを初期化します。
			/// </summary>
			/// <param name="srcText">解析の対象とするヘッダのテキストを指示します。</param>
			/// <param name="defaultEncoding">解析の対象とするヘッダのテキストの文字エンコードのデフォルト値を指示します。</param>
			public AstHeader(string srcText, System.Text.Encoding defaultEncoding)
			{
				// Both encodings start as defaultEncoding. Analyze replaces mCharSetEncoding only
				// when Content-Type carries a charset that Encoding.GetEncoding accepts, and it
				// returns early for an empty header, leaving the default in place.
				this.mstrSrcText = srcText;
				this.mDefaultEncoding = defaultEncoding;
				this.mCharSetEncoding = defaultEncoding;
				this.Analyze();
			}

			/// <summary>
			/// AstHeaderのインスタンスを初期化します。
			/// </summary>
			/// <param name="srcText">解析の対象とするヘッダのテキストを指示します。</param>
			public AstHeader(string srcText)
			{
				this.mstrSrcText = srcText;
				this.mDefaultEncoding = System.Text.Encoding.ASCII;
				this.mCharSetEncoding = System.Text.Encoding.ASCII;
				this.Analyze();
			}

			/// <summary>
			/// 解析の対象とした、ヘッダのテキストを取得します。
			/// </summary>
			public string SrcText
			{
				get { return mstrSrcText; }
			}

			/// <summary>
			/// From: のヘッダの値を取得します。
			/// </summary>
			public string From
			{
				get { return mstrFrom; }
			}
			/// <summary>
			/// Sender: のヘッダの値を取得します。
			/// </summary>
			public string Sender
			{
				get { return mstrSender; }
			}
			/// <summary>
			/// Reply-To: のヘッダの値を取得します。
			/// </summary>
			public string Reply_To
			{
				get { return mstrReply_To; }
			}
			/// <summary>
			/// To: のヘッダの値を取得します。
			/// </summary>
			public string To
			{
				get { return mstrTo; }
			}
			/// <summary>
			/// Cc: のヘッダの値を取得します。
			/// </summary>
			public string Cc
			{
				get { return mstrCc; }
			}
			/// <summary>
			/// Bcc: のヘッダの値を取得します。
			/// </summary>
			public string Bcc
			{
				get { return mstrBcc; }
			}
			/// <summary>
			/// Subject: のヘッダの値を取得します。
			/// </summary>
			public string Subject
			{
				get { return mstrSubject; }
			}
			/// <summary>
			/// Date: のヘッダの値を取得します。
			/// </summary>
			public string Date
			{
				get { return mstrDate; }
			}
			/// <summary>
			/// Message-Id: のヘッダの値を取得します。
			/// </summary>
			public string Message_Id
			{
				get { return mstrMessage_Id; }
			}
			/// <summary>
			/// In-Reply-To: のヘッダの値を取得します。
			/// </summary>
			public string In_Reply_To
			{
				get { return mstrIn_Reply_To; }
			}
			/// <summary>
			/// References: のヘッダの値を取得します。
			/// </summary>
			public string References
			{
				get { return mstrReferences; }
			}
			/// <summary>
			/// Return-Path: のヘッダの値を取得します。
			/// </summary>
			public string Return_Path
			{
				get { return mstrReturn_Path; }
			}
			/// <summary>
			/// Received: のヘッダの値を取得します。
			/// </summary>
			public string[] Received
			{
				// Null when no Received line was present, because mstrReceivedArray starts null
				// and is assigned only when a Received header is found.
				get { return mstrReceivedArray; }
			}
			/// <summary>
			/// MIME-Version: のヘッダの値を取得します。
			/// </summary>
			public string MIME_Version
			{
				get { return mstrMIME_Version; }
			}
			/// <summary>
			/// Content-Type: のヘッダの値を取得します。
			/// </summary>
			public string Content_Type
			{
				get { return mstrContent_Type; }
			}
			/// <summary>
			/// Content-Transfer-Encoding: のヘッダの値を取得します。
			/// </summary>
			public string Content_Transfer_Encoding
			{
				get { return mstrContent_Transfer_Encoding; }
			}
			/// <summary>
			/// Content-Disposition: のヘッダの値を取得します。
			/// </summary>
			public string Content_Disposition
			{
				get { return mstrContent_Disposition; }
			}
			/// <summary>
			/// 全てのヘッダの値を取得します。
			/// </summary>
			public string[] Headers
			{
				// Null for an empty header text, because Analyze returns before assigning
				// mstrHeaderArray.
				get { return mstrHeaderArray; }
			}
			/// <summary>
			/// Receivedのうちの一番後ろにあるものの日付を取得します。
			/// </summary>
			public string LastReceivedDate
			{
				get { return mstrLastReceivedDate; }
			}
			/// <summary>
			/// Content-Typeのcharsetの値を取得します。
			/// </summary>
			public string CharSet
			{
				get { return mstrCharSet; }
			}
			/// <summary>
			/// Content-Typeのboundaryの値を取得します。
			/// </summary>
			public string Boundary
			{
				get { return mstrBoundary; }
			}
			/// <summary>
			/// Content-Dispositionのfilenameの値を取得します。
			/// </summary>
			public string FileName
			{
				get { return mstrFileName; }
			}
			/// <summary>
			/// CharSetプロパティで示された文字エンコードを取得します。
			/// </summary>
			public System.Text.Encoding CharSetEncoding
			{
				get { return mCharSetEncoding; }
			}
			/// <summary>
			/// 指定の名前のヘッダの値を取得するメソッドです。
			/// </summary>
			/// <param name="headerName">値を取得したいヘッダ名を指示します。</param>
			/// <returns>指定したヘッダ名に対する、ヘッダの値を文字列で戻します。</returns>
			public string GetHeaderValue(string headerName)
			{
				// Splits the raw header text again on every call instead of using the stored
				// array. It returns the value of the first header whose name matches
				// case-insensitively, so later duplicates are ignored, and an unmatched name gives
				// "". Unlike Analyze, it does not pass the line through ConvertToSingleLineHeader
				// before extracting the value.
				string strSrcText = this.mstrSrcText;
				string strReturn = "";
				if (strSrcText == "" || headerName == "")
				{
					return "";
				}
				string[] strHeaderArray = AstMailMessageAnalyzeTool.ConvertToHeaderArray(strSrcText);
				if (strHeaderArray != null)
				{
					for (int i = 0; i < strHeaderArray.Length; i++)
					{
						string strHeader = strHeaderArray[i].Trim();
						string strHeaderName = AstMailMessageAnalyzeTool.GetHeaderName(strHeader);
						if (strHeaderName.ToLower() == headerName.ToLower())
						{
							strReturn = AstMailMessageAnalyzeTool.GetHeaderValue(strHeader);
							break;
						}
					}
				}
				return strReturn;
			}
			/// <summary>
			/// プロパティに格納している値を解析します。
			/// </summary>
			private void Analyze()
			{
				// An empty header leaves every field at its initial value: strings stay "", the
				// Received and header arrays stay null, and mCharSetEncoding keeps the default set
				// by the constructor.
				if (this.mstrSrcText == "")
				{
					return;
				}
				// 指定のテキストから、ヘッダ情報を取得します。
				string strSrcText = this.mstrSrcText;
				int intReceivedCount = 0;
				int intToCount = 0;
				int intCcCount = 0;
				int intBccCount = 0;
				// The To, Cc and Bcc collectors start as one-element arrays holding "". Each
				// occurrence of the header raises its count, has AstArray.ConvertArrayLength size
				// the array to that count, and stores the value at count-1. The first occurrence
				// therefore fills the empty slot, and a second To line goes to index 1.
				string[] strToArray = new string[] {""};
				string[] strCcArray = new string[] {""};
				string[] strBccArray = new string[] {""};
				string[] strHeaderArray;
				strHeaderArray = AstMailMessageAnalyzeTool.ConvertToHeaderArray(strSrcText);
				// Headers keeps the lines as ConvertToHeaderArray returns them, before the
				// per-line trimming and unfolding done in the loop below.
				this.mstrHeaderArray = strHeaderArray;
				int i;
				// Each line is trimmed and unfolded to a single line before being split into name
				// and value, and the switch matches names in lower case. For single-valued fields,
				// a repeated header overwrites the earlier one, so the last occurrence wins.
				for (i = 0; i < strHeaderArray.Length; i++)
				{
					string strHeader = strHeaderArray[i].Trim();
					strHeader = AstMailMessageAnalyzeTool.ConvertToSingleLineHeader(strHeader);
					string strHeaderName = AstMailMessageAnalyzeTool.GetHeaderName(strHeader);
					string strHeaderValue = AstMailMessageAnalyzeTool.GetHeaderValue(strHeader);
					switch (strHeaderName.ToLower())
					{
						case "from":
							mstrFrom = strHeaderValue;
							break;
						case "sender":
							mstrSender = strHeaderValue;
							break;
						case "reply-to":
							mstrReply_To = strHeaderValue;
							break;
						case "to":
							intToCount = intToCount + 1;
							strToArray = AstArray.ConvertArrayLength(strToArray, intToCount);
							strToArray[intToCount - 1] = strHeaderValue;
							break;
						case "cc":
							intCcCount = intCcCount + 1;
							strCcArray = AstArray.ConvertArrayLength(strCcArray, intCcCount);
							strCcArray[intCcCount - 1] = strHeaderValue;
							break;
						case "bcc":
							intBccCount = intBccCount + 1;
							strBccArray = AstArray.ConvertArrayLength(strBccArray, intBccCount);
							strBccArray[intBccCount - 1] = strHeaderValue;
							break;
						case "subject":
							mstrSubject = strHeaderValue;
							break;
						case "date":
							mstrDate = strHeaderValue;
							break;
						case "message-id":
							mstrMessage_Id = strHeaderValue;
							break;
						case "in-reply-to":
							mstrIn_Reply_To = strHeaderValue;
							break;
						case "references":
							mstrReferences = strHeaderValue;
							break;
						case "return-path":
							mstrReturn_Path = strHeaderValue;
							break;
						case "received":
							intReceivedCount = intReceivedCount + 1;
							// Unlike the To, Cc and Bcc collectors, this array starts null, so the
							// first ConvertArrayLength call receives null with a count of 1.
							mstrReceivedArray = AstArray.ConvertArrayLength(mstrReceivedArray, intReceivedCount);
							mstrReceivedArray[intReceivedCount - 1] = strHeaderValue;
							break;
						case "mime-version":
							mstrMIME_Version = strHeaderValue;
							break;
						case "content-type":
							mstrContent_Type = strHeaderValue;
							break;
						case "content-transfer-encoding":
							mstrContent_Transfer_Encoding = strHeaderValue;
							break;
						case "content-disposition":
							mstrContent_Disposition = strHeaderValue;
							break;
					}
				}
				// LastReceivedDate comes from the last Received line in header order, with the
				// date text extracted by GetRfcDateText.
				if (mstrReceivedArray != null)
				{
					if (mstrReceivedArray.Length > 0)
					{
						this.mstrLastReceivedDate = AstMailMessageAnalyzeTool.GetRfcDateText(mstrReceivedArray[mstrReceivedArray.Length - 1]);
					}
				}
				string strMailAddress = "";
				// Joins the collected values with ", " and then strips the final separator. For
				// values "a@x" and "b@y" the string becomes "a@x, b@y, ", Trim gives "a@x, b@y,"
				// and TrimEnd(',') gives "a@x, b@y". With no To header, the single "" slot yields
				// ", ", which trims to "".
				for (i = 0; i < strToArray.Length; i++)
				{
					strMailAddress = strMailAddress + strToArray[i] + ", ";
				}
				this.mstrTo = strMailAddress.Trim().TrimEnd(new char[] {','});
				strMailAddress = "";
				for (i = 0; i < strCcArray.Length; i++)
				{
					strMailAddress = strMailAddress + strCcArray[i] + ", ";
				}
				this.mstrCc = strMailAddress.Trim().TrimEnd(new char[] {','});
				strMailAddress = "";
				for (i = 0; i < strBccArray.Length; i++)
				{
					strMailAddress = strMailAddress + strBccArray[i] + ", ";
				}
				this.mstrBcc = strMailAddress.Trim().TrimEnd(new char[] {','});

				// charset and boundary are read from Content-Type, and filename from
				// Content-Disposition. Only the filename is passed through ConvertToDecodedHeader.
				this.mstrCharSet = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Type, "charset");
				this.mstrBoundary = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Type, "boundary");
				string strContent_Disposition = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Disposition, "filename");
				this.mstrFileName = AstMailMessageAnalyzeTool.ConvertToDecodedHeader(strContent_Disposition);
				// An unknown charset name makes Encoding.GetEncoding throw. The catch falls back
				// to the default encoding, so the parse continues instead of failing.
				if (mstrCharSet != "")
				{
					try
					{
						this.mCharSetEncoding = System.Text.Encoding.GetEncoding(mstrCharSet);
					}
					catch
					{
						this.mCharSetEncoding = this.mDefaultEncoding;
					}
				}
				else
				{
					this.mCharSetEncoding = this.mDefaultEncoding;
				}
			}
		}

		/// <summary>
		/// 解析結果として、メールのメッセージの本文中のパーツを格納するためのメソッドと
		/// プロパティを提供します。
		/// </summary>
		public class AstBody
		{

			/// <summary>解析対象のテキストのうちの、メールメッセージ中ヘッダ部でない部分を文字列として格納します。</summary>
			private string		mstrSrcText = "";
			/// <summary>Content-Typeのヘッダ情報を格納します。</summary>
			private string		mstrContent_Type = "";
			/// <summary>Content-Transfer-Encodingの情報を格納します。</summary>
			private string		mstrContent_Transfer_Encoding = "";
			/// <summary>デフォルトの文字エンコード。</summary>
			private System.Text.Encoding mDefaultEncoding = System.Text.Encoding.ASCII;
			/// <summary>境界文字列の値を格納します。</summary>
			private string		mstrBoundaryText = "";
			/// <summary>解析したMainインスタンスの意味のあるテキスト内容を格納します。</summary>
			private string		mstrDisplayText = "";
			/// <summary>本文部で使われたファイル名を格納します。</summary>
			private string		mstrFileName = "";
			/// <summary>添付部を解析した结果のバイナリデータを格納します。</summary>
			private byte[]		mbytBinaryValue;
			/// <summary>文字エンコードを格納します。</summary>
			private System.Text.Encoding	mEnc = System.Text.Encoding.ASCII;
			/// <summary>マルチパートを解析した結果のメールメッセージ用のインスタンスを格納する配列。</summary>
			private AstMailMessageReader[] mclsPartMessageReaderArray;
			/// <summary>マルチパートを解析した結果の文字列を格納する配列。</summary>
			private string[]	mstrPartMessageArray;

			/// <summary>
			/// AstBodyのインスタンスを初期化します。
			/// </summary>
			/// <param name="srcText">解析するテキストを指示します。</param>
			/// <param name="content_Type">文字コードを示すのに使用するのContent-Typeの値を指示します。</param>
			/// <param name="content_Transfer_Encoding">解析するテキストがエンコードされる時に用いた方法を示すヘッダ値を指示します。</param>
			/// <param name="content_Disposition">ファイル名を示すヘッダ値(filename=***)を指示します。</param>
			/// <param name="defaultEncoding">解析するテキストの文字エンコードのデフォルト値を指示します。</param>
			public AstBody(string srcText, string content_Type, string content_Transfer_Encoding, string content_Disposition, System.Text.Encoding defaultEncoding)
			{
				// The charset, filename and boundary are pulled from the header values here,
				// before Analyze, because Analyze chooses between single-part decoding and
				// multipart splitting by whether the boundary is empty. mstrFileName holds the raw
				// filename parameter, undecoded, and Analyze only compares it with "".
				this.mstrSrcText = srcText;
				this.mstrContent_Type = content_Type;
				this.mstrContent_Transfer_Encoding = content_Transfer_Encoding;
				this.mDefaultEncoding = defaultEncoding;
				//--------------------------------------------
				string strCharSetText = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Type, "charset");
				string strFileName = AstMailMessageAnalyzeTool.GetParameterValue(content_Disposition, "filename");
				this.mstrFileName = strFileName;
				this.mstrBoundaryText = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Type, "boundary");
				if (strCharSetText != "")
				{
					try
					{
						// A charset that GetEncoding rejects falls back to defaultEncoding through
						// the catch, as a missing charset does through the else branch.
						this.mEnc = System.Text.Encoding.GetEncoding(strCharSetText); // charset="hogehoge"のhogehogeを、System.Text.Encoding型にキャストする。
					}
					catch
					{
						this.mEnc = defaultEncoding;
					}
				}
				else
				{
					this.mEnc = defaultEncoding;
				}
				// Analyze runs last because it depends on mEnc, mstrBoundaryText and mstrFileName,
				// all set above.
				this.Analyze();
			}

			/// <summary>
			/// AstBodyのインスタンスを初期化します。
			/// </summary>
			/// <param name="srcText">解析するテキストを指示します。</param>
			/// <param name="content_Type">文字コードを示すのに使用するのContent-Typeの値を指示します。</param>
			/// <param name="content_Transfer_Encoding">解析するテキストがエンコードされる時に用いた方法を示すヘッダ値を指示します。</param>
			/// <param name="content_Disposition">ファイル名を示すヘッダ値(filename=***)を指示します。</param>
			public AstBody(string srcText, string content_Type, string content_Transfer_Encoding, string content_Disposition)
			{
				// Same as the five-argument constructor, except that ASCII replaces
				// defaultEncoding as both the stored default and the fallback for an unknown or
				// missing charset.
				this.mstrSrcText = srcText;
				this.mstrContent_Type = content_Type;
				this.mstrContent_Transfer_Encoding = content_Transfer_Encoding;
				this.mDefaultEncoding = System.Text.Encoding.ASCII;
				//--------------------------------------------
				string strCharSetText = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Type, "charset");
				string strFileName = AstMailMessageAnalyzeTool.GetParameterValue(content_Disposition, "filename");
				this.mstrFileName = strFileName;
				this.mstrBoundaryText = AstMailMessageAnalyzeTool.GetParameterValue(this.mstrContent_Type, "boundary");
				if (strCharSetText != "")
				{
					try
					{
						this.mEnc = System.Text.Encoding.GetEncoding(strCharSetText); // charset="hogehoge"のhogehogeを、System.Text.Encoding型にキャストする。
					}
					catch
					{
						this.mEnc = System.Text.Encoding.ASCII;
					}
				}
				else
				{
					this.mEnc = System.Text.Encoding.ASCII;
				}
				this.Analyze();
			}

			/// <summary>
			/// 解析の対象とした、本文のテキストを取得します。
			/// </summary>
			public string SrcText
			{
				get { return this.mstrSrcText; }
			}
			/// <summary>
			/// 解析の対象とした、本文のテキストを画面表示に使用するための文字列を取得します。
			/// </summary>
			public string DisplayText
			{
				get { return this.mstrDisplayText; }
			}
			/// <summary>
			/// 解析の対象とした、本文をデコードしたバイナリデータを取得します。
			/// </summary>
			public byte[] BinaryValue
			{
				get { return this.mbytBinaryValue; }
			}
			
			/// <summary>
			/// 解析の対象とした、メールメッセージ本文をBoundaryごとに文字列の配列として取得します。
			/// </summary>
			public string[] PartMessages
			{
				get { return this.mstrPartMessageArray; }
			}
			/// <summary>
			/// 解析の対象とした、メールメッセージ本文をBoundaryごとに、AstMailMessageReaderの配列として取得します。
			/// </summary>
			public AstMailMessageReader[] PartMessageReaders
			{
				get { return this.mclsPartMessageReaderArray; }
			}

			/// <summary>
			/// プロパティに格納している値を解析します。
			/// </summary>
			private void Analyze()
			{
				// An empty body leaves DisplayText as "", and leaves BinaryValue and both part
				// arrays null.
				if (this.mstrSrcText == "")
				{
					return;
				}
				string strSrcText = this.mstrSrcText;
				// マルチパートヘッダのboundaryの取得
				string strBoundaryText = "--" + this.mstrBoundaryText; // マルチパートの境界を示す、区切り文字
				// マルチパートでない時(===画像などの添付ファイルのみのメッセージおよび送信者が<＜CRLF＞＞.＜CRLF＞の配慮を無視している場合)
				if (strBoundaryText == "--")
				{
					// 本文終了部があったら、そこで打ち切ります。
					int intEndPos = strSrcText.IndexOf(CRLF + "." + CRLF);
					// Text up to the first CRLF.CRLF is kept. If the body only ends with CRLF and
					// a dot, the trailing dots, then LFs, then CRs are trimmed. Example: "hi\r\n."
					// becomes "hi\r\n", then "hi\r", then "hi".
					if (intEndPos >= 0)
					{
						strSrcText = strSrcText.Substring(0, intEndPos);
					}
					else if (strSrcText.EndsWith(CRLF + "."))
					{
						strSrcText = strSrcText.TrimEnd(new char[] {'.'});
						strSrcText = strSrcText.TrimEnd(new char[] {'\n'});
						strSrcText = strSrcText.TrimEnd(new char[] {'\r'});
					}
					// 本文は、text/plain などの場合、”.＜CRLF＞..＜CRLF＞”のような行のみでは
					// 本文の終了とみなしてはいけません。”.＜CRLF＞..＜CRLF＞”のような行が
					// 近くにあった場合、何か１文字だけ取り除きます。
					if (this.mstrContent_Transfer_Encoding.ToLower() != "base64")
					{
						// Dot-unstuffing is skipped for base64, because the base64 alphabet has no
						// '.', so there is nothing to undo.
						strSrcText = AstMailMessageAnalyzeTool.ConvertToSingleDotStart(strSrcText);
					}
					// With no filename, the part is treated as displayable text, and the decoded
					// bytes are turned back into a string with the charset encoding. With a
					// filename, only BinaryValue is filled and DisplayText stays "".
					if (this.mstrFileName == "")
					{
						try
						{
							// base64 and quoted-printable are decoded to bytes. Any other value,
							// including "" when the header is absent, keeps the text as it is and
							// stores its bytes in the charset encoding.
							switch (this.mstrContent_Transfer_Encoding.ToLower())
							{
								case "base64":
								{
									this.mbytBinaryValue = System.Convert.FromBase64String(strSrcText);
									this.mstrDisplayText = this.mEnc.GetString(this.mbytBinaryValue);
									break;
								}
								case "quoted-printable":
								{
									AstQuotedPrintable objQuotedPrintable = new AstQuotedPrintable();
									this.mbytBinaryValue = objQuotedPrintable.DecodeToBytes(strSrcText);
									this.mstrDisplayText = this.mEnc.GetString(this.mbytBinaryValue);
									break;
								}
								default:
								{
									this.mbytBinaryValue = this.mEnc.GetBytes(strSrcText);
									this.mstrDisplayText = strSrcText;
									break;
								}
							}
						}
						catch
						{
							// A decode failure, such as malformed input rejected by
							// Convert.FromBase64String, leaves BinaryValue null and shows the
							// undecoded text instead.
							this.mbytBinaryValue = null;
							this.mstrDisplayText = strSrcText;
						}
						// The HTML check runs after decoding, so ConvertHtmlToNormalText sees
						// decoded markup. It also applies to the fallback text left by a failed
						// decode.
						if (this.mstrContent_Type.ToLower().StartsWith("text/html"))
						{
							this.mstrDisplayText = AstMailMessageAnalyzeTool.ConvertHtmlToNormalText(this.mstrDisplayText);
						}
					}
					else
					{
						try
						{
							switch (this.mstrContent_Transfer_Encoding.ToLower())
							{
								case "base64":
								{
									this.mbytBinaryValue = System.Convert.FromBase64String(strSrcText);
									this.mstrDisplayText = "";
									break;
								}
								case "quoted-printable":
								{
									AstQuotedPrintable objQuotedPrintable = new AstQuotedPrintable();
									this.mbytBinaryValue = objQuotedPrintable.DecodeToBytes(strSrcText);
									this.mstrDisplayText = "";
									break;
								}
								default:
								{
									this.mbytBinaryValue = this.mEnc.GetBytes(strSrcText);
									this.mstrDisplayText = "";
									break;
								}
							}
						}
						catch
						{
							// For a named attachment, a failed decode leaves BinaryValue null and
							// DisplayText empty.
							this.mbytBinaryValue = null;
							this.mstrDisplayText = "";
						}
					}
					// Single-part bodies have no part strings, and mclsPartMessageReaderArray is
					// never assigned on this path, so it stays null.
					this.mstrPartMessageArray = null;
				}
				else
				{
					// Boundary文字列の処理をきれいに行うために、特別文字のエスケープ処理を施します。
					string strEscapedBoundary = AstMailMessageAnalyzeTool.GetEscapedRegexText(strBoundaryText);
					// マルチパート化されたメッセージをパートごとに切り分ける正規表現
					Regex objPartRegex = new Regex(CRLF + strEscapedBoundary + CRLF);
					// Parts start just after the first delimiter line and its CRLF, and end at the
					// CRLF before the closing "--boundary--". Example: with boundary "b" and text
					// "pre\r\n--b\r\nA\r\n--b\r\nB\r\n--b--", the start is 5+3+2 = 10, the end is
					// 19, and the length is 9, giving "A\r\n--b\r\nB". That splits into "A" and
					// "B".
					int intPartsStart = strSrcText.IndexOf(strBoundaryText) +
						strBoundaryText.Length + CRLF.Length;
					int intPartsEnd = strSrcText.IndexOf(CRLF + strBoundaryText + "--");
					int intBodyLength = intPartsEnd - intPartsStart;
					if (intPartsStart >= 0)
					{
						// If the closing delimiter is missing, intPartsEnd is -1, so the length is
						// negative and nothing is split; DisplayText then stays "" and both part
						// arrays stay null.
						if (intBodyLength > 0)
						{
							string strMessageBody = strSrcText.Substring(intPartsStart, intBodyLength);
							// The split consumes the CRLFs around each inner delimiter, so each
							// part begins with its own header lines. The preamble before the first
							// delimiter is skipped by intPartsStart.
							this.mstrPartMessageArray = objPartRegex.Split(strMessageBody);
							int intMailCount = this.mstrPartMessageArray.Length;
							bool blnIsFound = false;
							// The reader array has exactly as many entries as the split produced,
							// including an empty string where two delimiters are adjacent.
							this.mclsPartMessageReaderArray = new AstMailMessageReader[intMailCount];
							for (int i = 0; i < intMailCount; i++)
							{
								// Each part is parsed as a complete message, header and body,
								// using the outer default encoding. The part's own Content-Type
								// then selects its charset.
								this.mclsPartMessageReaderArray[i] = 
									new AstMailMessageReader(this.mstrPartMessageArray[i], this.mDefaultEncoding);
								// DisplayText is taken from the first part whose header has no
								// filename. For a nested multipart, that part's own DisplayText
								// was chosen the same way, so the search reaches into inner parts.
								if (!blnIsFound)
								{
									if (this.mclsPartMessageReaderArray[i].Header.FileName == "")
									{
										this.mstrDisplayText = 
											this.mclsPartMessageReaderArray[i].Body.DisplayText;
										blnIsFound = true;
									}
								}
							}
						}
					}
				}
			}
		}
	}

}
