/*
 * Sends mail by writing SMTP commands directly to a TCP NetworkStream and reading the replies from
 * it. Connect opens the socket and reads the greeting, then sends either HELO or, when Auth is
 * set, EHLO followed by the first enabled method the server advertises, tried in the order
 * CRAM-MD5, LOGIN, PLAIN. SendMessage is meant to follow a successful Connect: it parses the
 * message with AstMailMessageReader to get sender and recipient addresses, drops Bcc lines from
 * the header, and runs MAIL FROM, RCPT TO and DATA. Close sends QUIT and nulls the client and
 * stream, which SendText and ReceiveText treat as not connected.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Alleza.Tool;

namespace Alleza.Mail
{
	/// <summary>
	/// AstSMTPクラスは、SMTPサーバのインスタンスを作成し、SMTPサーバに接続して
	/// メールを送信するためのメソッドを提供します。
	/// </summary>
	/// <remarks>
	/// 認証付きのサーバへの接続も可能で、認証方式はCRAM-MD5、LOGIN、PLAINの
	/// 各形式に対応しています。
	/// </remarks>
	public class AstSMTP
	{
		/// <summary>SMTPサーバへのメッセージの終端文字コード。</summary>
		private const string CRLF = "\r\n";
		private string mstrServer = ""; // SMTPサーバの名前
		private string mstrUserId = ""; // 認証用のユーザID
		private string mstrPassword = ""; // 認証用のユーザのパスワード
		private int mintPort = 25; // 接続するポート番号（デフォルトは25）
		/// <summary>
		/// Copied into both ReceiveTimeout and SendTimeout when Connect creates the client, so
		/// changing it afterwards does not affect an open connection.
		/// </summary>
		private int mintTimeout = 60000; // 応答待ちのタイムアウト（ミリ秒、デフォルトは1分）
		/// <summary>
		/// When false, Connect sends HELO and ignores the three method flags.
		/// </summary>
		private bool mblnAuth = false; // 認証を使う場合にtrue
		private bool mblnAuthCramMd5 = false; // CRAM-MD5認証を使う場合にtrue
		private bool mblnAuthLogin = false; // LOGIN認証を使う場合にtrue
		private bool mblnAuthPlain = false; // PLAIN認証を使う場合にtrue
		/// <summary>
		/// Both are null until Connect and again after Close. SendText and ReceiveText do nothing
		/// while mNS is null.
		/// </summary>
		private TcpClient			mTC = null;
		private NetworkStream		mNS = null;

		/// <summary>
		/// AstSMTPインスタンスを初期化します。
		/// </summary>
		public AstSMTP()
		{
		}

		/// <summary>接続する相手先のサーバ名。</summary>
		public string Server
		{
			get { return mstrServer; }
			set { mstrServer = value; }
		}

		/// <summary>認証用のユーザのIDを示す文字列。</summary>
		public string UserId
		{
			get { return mstrUserId; }
			set { mstrUserId = value; }
		}

		/// <summary>認証用のユーザのパスワードを示す文字列。</summary>
		public string Password
		{
			get { return mstrPassword; }
			set { mstrPassword = value; }
		}

		/// <summary>SMTPの待受ポート番号。</summary>
		public int Port
		{
			get { return mintPort; }
			set { mintPort = value; }
		}

		/// <summary>サーバとの接続におけるタイムアウトのミリ秒時間。</summary>
		public int Timeout
		{
			get { return mintTimeout; }
			set { mintTimeout = value; }
		}

		/// <summary>認証型のSMTPを使う場合にtrueとする。</summary>
		public bool Auth
		{
			get { return mblnAuth; }
			set { mblnAuth = value; }
		}

		/// <summary>CRAM-MD5認証型のSMTPを使う場合にtrueとする。</summary>
		public bool AuthCramMd5
		{
			get { return mblnAuthCramMd5; }
			set { mblnAuthCramMd5 = value; }
		}

		/// <summary>LOGIN認証型のSMTPを使う場合にtrueとする。</summary>
		public bool AuthLogin
		{
			get { return mblnAuthLogin; }
			set { mblnAuthLogin = value; }
		}

		/// <summary>PLAIN認証型のSMTPを使う場合にtrueとする。</summary>
		public bool AuthPlain
		{
			get { return mblnAuthPlain; }
			set { mblnAuthPlain = value; }
		}

		/// <summary>指定のサーバに接続します。</summary>
		/// <remarks>
		/// 認証型での接続を行う場合は、Authプロパティをtrueとして認証
		/// タイプのプロパティを設定しておき、UserId、Passwordプロパティ
		/// を設定してからConnectメソッドを呼び出してください。
		/// </remarks>
		public bool Connect()
		{
			// blnRet only collects failures, and the command sequence continues after a bad reply.
			// Only an empty server name or a failed TCP connect returns early.
			bool blnRet = true;

			// 接続先を指定してTCP接続する
			if (mstrServer == "") {
				return false;
			}
			mTC = new TcpClient();
			mTC.ReceiveTimeout = mintTimeout;
			mTC.SendTimeout = mintTimeout;
			mTC.SendBufferSize = 1024 * 1024;
			try
			{
				mTC.Connect(mstrServer, mintPort);
				mNS = mTC.GetStream();
			}
			catch
			{
				// mNS is still null here, so Close skips writing QUIT and just closes and clears
				// the client.
				Close();
				return false;
			}
			// サーバから送られる最初の文字列を受信
			string strReceived = ReceiveText();
			if (!strReceived.StartsWith("220"))
			{
				blnRet = false;
			}
			if (!mblnAuth)
			{
				// 認証を使わない場合は、HELOコマンド
				this.SendText("HELO " + mstrServer + CRLF);
				strReceived = this.ReceiveText();
				if (!strReceived.StartsWith("250"))
				{
					blnRet = false;
				}
			}
			else
			{
				string strRegexHeader;
				Regex objRegex;
				Match objMatch;
				string strAuthText;
				bool blnAuthFinished = false;
				// 認証を使う場合はEHLOコマンド
				this.SendText("EHLO " + mstrServer + CRLF);
				strReceived = this.ReceiveText();
				if (!strReceived.StartsWith("250"))
				{
					blnRet = false;
				}
				// サーバからのメール認証のタイプを取得
				strRegexHeader = "(?i)250[- ]AUTH\\s.+?" + CRLF;
				objRegex = new Regex(strRegexHeader);
				objMatch = objRegex.Match(strReceived);
				strAuthText = objMatch.ToString();
				// サーバから送られてきた認証タイプ文字から、認証を実行する
				if (!blnAuthFinished)
				{
					if (mblnAuthCramMd5 && strAuthText.IndexOf("CRAM-MD5") >= 0)
					{
						this.SendText("AUTH CRAM-MD5" + CRLF);
						strReceived = this.ReceiveText();
						if (!strReceived.StartsWith("334"))
						{
							blnRet = false;
						}
						// Substring(4) drops the "334 " reply code to leave the base64 challenge.
						// The trailing CRLF remains, and Convert.FromBase64String ignores
						// whitespace.
						string strResponse = GetCramMd5Response(strReceived.Substring(4));
						this.SendText(strResponse + CRLF);
						blnAuthFinished = true;
					}
				}
				if (!blnAuthFinished)
				{
					if (mblnAuthLogin && strAuthText.IndexOf("LOGIN") >= 0)
					{
						this.SendText("AUTH LOGIN" + CRLF);
						strReceived = this.ReceiveText();
						if (!strReceived.StartsWith("334"))
						{
							blnRet = false;
						}
						byte[] bytText;
						string strText;
						// The user id and then the password are each sent as base64 of their ASCII
						// bytes, each after a 334 prompt. The final 235 reply is read after the
						// method chain.
						bytText = System.Text.Encoding.ASCII.GetBytes(this.mstrUserId);
						strText = System.Convert.ToBase64String(bytText);
						this.SendText(strText + CRLF);
						strReceived = this.ReceiveText();
						if (!strReceived.StartsWith("334"))
						{
							blnRet = false;
						}
						bytText = System.Text.Encoding.ASCII.GetBytes(this.mstrPassword);
						strText = System.Convert.ToBase64String(bytText);
						this.SendText(strText + CRLF);
						blnAuthFinished = true;
					}
				}
				if (!blnAuthFinished)
				{
					if (mblnAuthPlain && strAuthText.IndexOf("PLAIN") >= 0)
					{
						byte[] bytAuthText;
						byte[] bytUserId;
						byte[] bytPassword;
						bytUserId = System.Text.Encoding.ASCII.GetBytes(this.mstrUserId);
						bytPassword = System.Text.Encoding.ASCII.GetBytes(this.mstrPassword);
						// The PLAIN credential is NUL, user id, NUL, password. For user "u" and
						// password "pw" the bytes are 00 75 00 70 77, a length of 1+2+2 = 5. They
						// go on the same line as the command, so no 334 prompt is read.
						bytAuthText = new byte[bytUserId.Length + bytPassword.Length + 2];
						bytAuthText[0] = 0x00;
						Array.Copy(bytUserId, 0, bytAuthText, 1, bytUserId.Length);
						bytAuthText[bytUserId.Length + 1] = 0x00;
						Array.Copy(bytPassword, 0, bytAuthText, bytUserId.Length + 2, bytPassword.Length);
						string strPlainAuthText = System.Convert.ToBase64String(bytAuthText);
						this.SendText("AUTH PLAIN " + strPlainAuthText + CRLF);
						blnAuthFinished = true;
					}
				}
				// A single 235 check covers whichever method ran.
				strReceived = this.ReceiveText();
				if (!strReceived.StartsWith("235"))
				{
					blnRet = false;
				}
			}
			// After a failed step, QUIT is sent but the socket stays open, so the caller still has
			// to call Close.
			if (!blnRet)
			{
				this.SendText("QUIT" + CRLF);
			}
			return blnRet;
		}

		/// <summary>接続に使用しているTCPを切ります。</summary>
		public bool Close()
		{
			bool blnRet = true;

			// QUIT is written without reading the reply. A second Close finds mTC null, and the
			// resulting exception is caught, so it returns false.
			this.SendText("QUIT" + CRLF);
			try
			{
				mTC.Close();
			}
			catch
			{
				blnRet = false;
			}
			finally
			{
				mNS = null;
				mTC = null;
			}
			return blnRet;
		}

		/// <overloads>サーバに対してメッセージを送信します。</overloads>
		/// <summary>指定のテキストデータを、メッセージ本体として送信します。</summary>
		/// <remarks>
		/// メッセージ本体の文字コードは、指定の文字コードでエンコードされます。
		/// </remarks>
		public bool SendMessage(string message, Encoding enc)
		{
			// Returns false for an empty message or a header that yields no header lines.
			// Otherwise, a bad reply at any step sets the result to false, but later commands are
			// still sent.
			if (message == "")
			{
				return false;
			}
			bool blnRet = true;
			string strReceived = "";
			AstMailMessageReader msgReader = new AstMailMessageReader(message, enc);
			string strFromAddress = msgReader.Header.From;
			string strToAddress = msgReader.Header.To;
			string strCcAddress = msgReader.Header.Cc;
			string strBccAddress = msgReader.Header.Bcc;
			string strRegex;
			Regex objRegex;
			Match objMatch;
			MatchCollection objMatches;

			strRegex = @"[\w.-]+@([\w.-]+\.)+\w+";
			objRegex = new Regex(strRegex);
			objMatch = objRegex.Match(strFromAddress);
			objMatches = objRegex.Matches(strToAddress);
			MatchCollection objMatchesCC = objRegex.Matches(strCcAddress);
			MatchCollection objMatchesBCC = objRegex.Matches(strBccAddress);

			string[] strHeaders = msgReader.Header.Headers;
			if (strHeaders == null)
			{
				return false;
			}
			int i;
			string strSendHeader = "";
			for (i = 0; i < strHeaders.Length; i++)
			{
				// Bcc lines are left out of the transmitted header, but their addresses are still
				// given to the server with RCPT TO below.
				if (!strHeaders[i].ToLower().StartsWith("bcc:"))
				{
					strSendHeader += strHeaders[i] + CRLF;
				}
			}

			string strBody = msgReader.Body.SrcText;
			// If the end of the message body is the termination of an email, cut it off.
			int intEndPos = strBody.IndexOf(CRLF + "." + CRLF);
			if (intEndPos >= 0)
			{
				strBody = strBody.Substring(0, intEndPos);
			}
			else if (strBody.EndsWith(CRLF + "."))
			{
				strBody = strBody.TrimEnd(new char[] {'.'});
				strBody = strBody.TrimEnd(new char[] {'\n'});
				strBody = strBody.TrimEnd(new char[] {'\r'});
			}
			// A blank line (the CRLF after the last header's CRLF) separates the header from the
			// body. Lines starting with "." inside the body are not dot-stuffed here: the message
			// comes in its sent form, whose dots AstMailMessageWriter has already doubled.
			string strMessage = strSendHeader + CRLF + strBody;

			try
			{
				this.SendText("MAIL FROM:<" + objMatch.Value + ">" + CRLF);
				strReceived = this.ReceiveText();
				if (!strReceived.StartsWith("250"))
				{
					blnRet = false;
				}
				for (i = 0; i < objMatches.Count; i++)
				{
					this.SendText("RCPT TO:<" + objMatches[i].Value + ">" + CRLF);
					strReceived = this.ReceiveText();
					if (!strReceived.StartsWith("250"))
					{
						blnRet = false;
					}
				}
				for (i = 0; i < objMatchesCC.Count; i++)
				{
					this.SendText("RCPT TO:<" + objMatchesCC[i].Value + ">" + CRLF);
					strReceived = this.ReceiveText();
					if (!strReceived.StartsWith("250"))
					{
						blnRet = false;
					}
				}
				for (i = 0; i < objMatchesBCC.Count; i++)
				{
					this.SendText("RCPT TO:<" + objMatchesBCC[i].Value + ">" + CRLF);
					strReceived = this.ReceiveText();
					if (!strReceived.StartsWith("250"))
					{
						blnRet = false;
					}
				}
				this.SendText("DATA" + CRLF);
				strReceived = this.ReceiveText();
				if (!strReceived.StartsWith("354"))
				{
					blnRet = false;
				}
				// The message text is encoded with enc, while commands go out as ASCII. The CRLF,
				// dot, CRLF sequence ends the DATA section.
				this.SendText(strMessage + CRLF + "." + CRLF, enc);
				strReceived = this.ReceiveText();
				if (!strReceived.StartsWith("250"))
				{
					blnRet = false;
				}
			}
			catch
			{
				// Exceptions from the stream, such as an IOException when a read times out, are
				// turned into a false result.
				blnRet = false;
			}
			return blnRet;
		}

		/// <summary>指定のテキストデータを、メッセージ本体として送信します。</summary>
		/// <remarks>
		/// メッセージ本体の文字コードは、US-ASCIIとしてエンコードされます。
		/// </remarks>
		public bool SendMessage(string message)
		{
			return this.SendMessage(message, System.Text.Encoding.ASCII);
		}

		//================================================================================
		//					    Below are internal methods
		//================================================================================

		/// <summary>サーバに接続して指定の文字列を発行します。</summary>
		private void SendText(string text)
		{
			if (mNS == null)
			{
				return;
			}
			byte[] bytSend;
			int maxStreamWriteSize = 1024 * 1024; // Maximum size of one writing
			int offset = 0;
			// Writes in chunks of at most 1024*1024 characters. For 2,500,000 characters the
			// chunks are 1,048,576, 1,048,576 and 402,848. Encoding.ASCII turns non-ASCII
			// characters into '?'.
			while (offset < text.Length)
			{
				int intUnit = maxStreamWriteSize;
				if (text.Length - offset < maxStreamWriteSize)
				{
					intUnit = text.Length - offset;
				}
				bytSend = System.Text.Encoding.ASCII.GetBytes(text.Substring(offset, intUnit));
				mNS.Write(bytSend, 0, bytSend.Length);
				offset += maxStreamWriteSize;
			}
		}

		/// <summary>
		/// サーバに接続して指定の文字列を指定の文字コードで送信します。
		/// </summary>
		private void SendText(string text, Encoding enc)
		{
			if (mNS == null)
			{
				return;
			}
			byte[] bytSend;
			int maxStreamWriteSize = 1024 * 1024; // Maximum size of one writing
			int offset = 0;
			while (offset < text.Length)
			{
				int intUnit = maxStreamWriteSize;
				if (text.Length - offset < maxStreamWriteSize)
				{
					intUnit = text.Length - offset;
				}
				// Chunks are counted in characters, so with a multi-byte encoding one chunk can
				// write more than 1 MB of bytes.
				bytSend = enc.GetBytes(text.Substring(offset, intUnit));
				mNS.Write(bytSend, 0, bytSend.Length);
				offset += maxStreamWriteSize;
			}
		}

		/// <summary>サーバから返される文字列を受信します。</summary>
		private string ReceiveText()
		{
			if (mNS == null)
			{
				return "";
			}
			string strReceived = "";
			// Reads up to 1 KB at a time and stops once the accumulated text ends with CRLF, so a
			// reply split across several TCP segments is joined.
			byte[] bytReceived = new byte[1024];
			System.Text.Encoding enc = System.Text.Encoding.ASCII;
			// エラーを回避するために、以下のようなロジックを追加しました。
			do 
			{
				// DoEvents lets a Windows Forms message loop run between reads, since each Read
				// can block for up to ReceiveTimeout.
				Application.DoEvents();
				// Read returns 0 when the server closes the connection; what arrived is returned then.
				int intReceivedBytes = mNS.Read(bytReceived, 0, bytReceived.Length);
				if (intReceivedBytes == 0)
				{
					break;
				}
				strReceived = strReceived + enc.GetString(bytReceived, 0, intReceivedBytes);
			} while (strReceived.EndsWith(CRLF) == false);
			return strReceived;
		}

		/// <summary>指定のチャレンジ文字列からレスポンス応答用の文字列を作成します。</summary>
		private string GetCramMd5Response(string challenge)
		{
			// Builds the CRAM-MD5 answer: an HMAC-MD5 of the decoded challenge keyed with the
			// password, written as lowercase hex, prefixed with the user id and a space, then
			// base64-encoded.
			System.Security.Cryptography.MD5 objMD5 = new MD5CryptoServiceProvider();
			byte[] bytChallenge;
			bytChallenge = System.Convert.FromBase64String(challenge);
			string strChallenge;
			strChallenge = System.Text.Encoding.ASCII.GetString(bytChallenge);

			byte[] bytClearString;
			byte[] bytK_ipad = new byte[64];
			byte[] bytK_opad = new byte[64];
			bytClearString = System.Text.Encoding.ASCII.GetBytes(this.mstrPassword);
			// 0x36 and 0x5c are the HMAC inner and outer pad bytes. XORing the key into the first
			// key-length bytes leaves the rest as pad bytes, which matches XOR with a zero-padded
			// 64-byte key.
			for (int i = 0; i < 64; i++)
			{
				bytK_ipad[i] = 0x36;
				bytK_opad[i] = 0x5c;
			}
			// As HMAC does, a password longer than the 64-byte block is first hashed to its digest.
			if (bytClearString.Length > 64)
			{
				bytClearString = objMD5.ComputeHash(bytClearString);
			}
			for (int i = 0; i < bytClearString.Length; i++)
			{
				bytK_ipad[i] = (byte)(bytK_ipad[i] ^ bytClearString[i]);
				bytK_opad[i] = (byte)(bytK_opad[i] ^ bytClearString[i]);
			}

			// The inner hash is MD5 of (key XOR ipad) followed by the challenge bytes. The outer
			// hash is MD5 of (key XOR opad) followed by the inner hash.
			byte[] bytD1 = new byte[bytK_ipad.Length + bytChallenge.Length];
			System.Array.Copy(bytK_ipad, 0, bytD1, 0, bytK_ipad.Length);
			System.Array.Copy(bytChallenge, 0, bytD1, bytK_ipad.Length, bytChallenge.Length);

			byte[] bytH1 = objMD5.ComputeHash(bytD1);

			byte[] bytD2 = new byte[bytK_opad.Length + bytH1.Length];
			System.Array.Copy(bytK_opad, 0, bytD2, 0, bytK_opad.Length);
			System.Array.Copy(bytH1, 0, bytD2, bytK_opad.Length, bytH1.Length);

			byte[] bytH2 = objMD5.ComputeHash(bytD2);

			string strResponse = "";
			for (int i = 0; i < bytH2.Length; i++)
			{
				string strFigure;
				// ToString("X") drops the leading zero, so PadLeft restores it: 0x0A gives "A",
				// then "0A", then "0a".
				strFigure = bytH2[i].ToString("X");
				strFigure = strFigure.PadLeft(2, '0').ToLower();
				strResponse += strFigure;
			}

			string strAllResponse = this.mstrUserId + " " + strResponse;
			byte[] bytAllResponseText = System.Text.Encoding.ASCII.GetBytes(strAllResponse);
			string strAllResponseText = System.Convert.ToBase64String(bytAllResponseText);

			return strAllResponseText;
		}
	}
}
