/*
 * Talks to a POP3 server over one TCP connection: Connect opens the socket, reads the greeting and
 * logs in with USER/PASS or an APOP digest built from the greeting's angle-bracket token, then
 * each query method sends one command and reads its reply, and Close sends QUIT and drops the
 * socket. All calls share the stream in mNS, so they must run one at a time after Connect; while
 * mNS is null the send and receive helpers do nothing. Single-line replies are read up to a CRLF,
 * multi-line replies up to the CRLF "." CRLF terminator, with Windows Forms messages pumped
 * between reads.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Alleza.Mail
{
	/// <summary>
	/// AstPOP
	/// </summary>
	public class AstPOP
	{
		private	const	string	CRLF = "\r\n";
		/// <summary>
		/// Chooses the login path in Connect: false, the default, sends USER and PASS, while true
		/// sends a single APOP command.
		/// </summary>
		private	bool	mblnModeAPOP;
		private	string	mstrServer = "";
		private	string	mstrUserId = "";
		private	string	mstrPassword = "";
		/// <summary>
		/// 110 is the usual POP3 port; Connect uses whatever value is set when it runs.
		/// </summary>
		private	int		mintPort = 110;
		/// <summary>
		/// Both stay null until Connect opens the socket and are set back to null by Close; each
		/// send and receive helper checks mNS before touching the network.
		/// </summary>
		private	System.Net.Sockets.TcpClient	mTC;
		private	System.Net.Sockets.NetworkStream	mNS;
		/// <summary>
		/// Milliseconds, applied as both send and receive timeout when Connect creates the socket;
		/// 60*1000 is one minute.
		/// </summary>
		private	int		mintTimeout = 60*1000;
		/// <summary>
		/// True keeps messages on the server; when false, each successful RETR is followed by DELE
		/// for the same message number.
		/// </summary>
		private	bool	mblnLeaveMessage = true;
		private	System.Text.Encoding	mEnc = System.Text.Encoding.ASCII;
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 초기화
		/// </summary>
		public AstPOP()
		{
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// POP서버를 설정/취득
		/// </summary>
		public	string	Server
		{
			get
			{
				return this.mstrServer;
			}
			set
			{
				this.mstrServer = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// UserIDa를 설정/취득
		/// </summary>
		public	string	UserId
		{
			get
			{
				return this.mstrUserId;
			}
			set
			{
				this.mstrUserId = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Password를 설정/취득
		/// </summary>
		public	string	Password
		{
			get
			{
				return this.mstrPassword;
			}
			set
			{
				this.mstrPassword = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Port번호를 설정/취득
		/// </summary>
		public	int		Port
		{
			get
			{
				return this.mintPort;
			}
			set
			{
				this.mintPort = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Timeout시간을 설정/취득 (단위:millisecond)
		/// </summary>
		public	int		Timeout
		{
			get
			{
				return this.mintTimeout;
			}
			// The value is copied onto the socket only in Connect, so changing it afterwards does
			// not affect an open connection.
			set
			{
				this.mintTimeout = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// APOP모드 설정/취득
		/// </summary>
		public	bool		Apop
		{
			get
			{
				return this.mblnModeAPOP;
			}
			set
			{
				this.mblnModeAPOP = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일을 다운 로드후에 서버에도 메일을 저장시킬까를 설정/취득
		/// </summary>
		public	bool		LeaveMessage
		{
			get
			{
				return this.mblnLeaveMessage;
			}
			set
			{
				this.mblnLeaveMessage = value;
			}
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// POP서버에 연속
		/// </summary>
		public bool Connect()
		{
			bool	blnRetCode = true;
			if (this.mstrServer == "")			// 기본 서버가 지정되어 있지 않으면 에러
			{
				return false;
			}
			// ソケットの作成
			this.mTC = new TcpClient();
			this.mTC.ReceiveTimeout      = this.mintTimeout;
			this.mTC.SendTimeout         = this.mintTimeout;
			// 1 MB matches the buffer the multi-line readers pass to each Read.
			this.mTC.ReceiveBufferSize   = 1024*1024;
			try
			{
				this.mTC.Connect(this.mstrServer, this.mintPort);
				this.mNS = this.mTC.GetStream();
			}
			catch
			{
				// mNS is still null here, so Close skips QUIT and only closes and clears the
				// client.
				this.Close();
				return false;
			}
			// ログインフェーズ開始
			string	strResponse = this.ReceiveText();
			// A rejected greeting marks the result false, but the login steps below still run and
			// QUIT is sent at the end.
			if (!strResponse.StartsWith("+OK"))
			{
				blnRetCode = false;
			}
			if (this.mblnModeAPOP)
			{
				// Timestamp切り出し
				string					pattern = "<.+?>";
				// The lazy match takes the first <...> token of the greeting, brackets included;
				// e.g. the greeting "+OK ready <abc>" gives the challenge "<abc>", and the digest
				// is computed over "<abc>" followed by the password.
				Regex					timestampPattern = new Regex(pattern);
				System.Text.RegularExpressions.Match	m = timestampPattern.Match(strResponse);
				if (m.Success)
				{
					string	challenge = m.Value;
					string	response = this.GetApopResponse(challenge + mstrPassword);
					SendText("APOP " + this.mstrUserId + " " + response + CRLF);
					strResponse = this.ReceiveText();
					if (!strResponse.StartsWith("+OK"))
					{
						blnRetCode = false;
					}
				}
				else
				{
					// Without a timestamp in the greeting no APOP response can be formed, so no
					// login command is sent and the call fails.
					blnRetCode = false;
				}
			}
			else
			{
				SendText("USER " + this.mstrUserId + CRLF);
				strResponse = this.ReceiveText();
				if (!strResponse.StartsWith("+OK"))
				{
					blnRetCode = false;
				}
				// PASS is sent even when USER was rejected; only the combined result is reported.
				SendText("PASS " + this.mstrPassword + CRLF);
				strResponse = this.ReceiveText();
				if (!strResponse.StartsWith("+OK"))
				{
					blnRetCode = false;
				}
			}
			// On any failure QUIT ends the POP session, but the socket stays open until Close is
			// called.
			if (!blnRetCode)
			{
				SendText("QUIT" + CRLF);
			}
			return blnRetCode;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// POP서버의 연결을 끊는다
		/// </summary>
		public bool Close()
		{
			bool	blnRetCode = true;
			// SendText does nothing when mNS is null, and the QUIT reply is not read before the
			// client is closed.
			this.SendText("QUIT" + CRLF);
			try
			{
				// When mTC is null because Connect never created it, the resulting exception is
				// caught and the method returns false.
				this.mTC.Close();
			}
			catch
			{
				blnRetCode = false;
			}
			finally
			{
				// Clearing both fields turns every later send or receive into a no-op until
				// Connect runs again.
				mNS = null;
				mTC = null;
			}
			return blnRetCode;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 서버 에서 메일의 개수를 얻는다
		/// </summary>
		public int GetMessageCount()
		{
			int	intRetCode = 0;
			string	strResponse	= "";
			SendText("STAT" + CRLF);
			strResponse = ReceiveText();
			if (strResponse.StartsWith("+OK"))
			{
				// STAT answers "+OK count size", so the second space-separated token is the count;
				// e.g. "+OK 3 1200" gives 3.
				intRetCode = Int32.Parse(strResponse.Split(' ')[1]);
			}
			else
			{
				// -1 separates a rejected STAT from an empty mailbox, which gives 0.
				intRetCode = -1;
			}
			return intRetCode;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일 리스트를 취득
		/// </summary>
		public string[] GetMessageList()
		{
			string[]	astrListMail = null;
			string	strResponse	= "";
			int	intCount		= 0;
			// 메일의 개수를 얻는다.
			intCount = this.GetMessageCount();
			// No LIST is sent for an empty mailbox or a failed STAT; both cases return null rather
			// than an empty array.
			if (intCount > 0)
			{
				SendText("LIST" + CRLF);
				strResponse = this.ReceiveMultiLineText(System.Text.Encoding.ASCII);
				if (strResponse.StartsWith("+OK"))
				{
					// Turning each CRLF into a single CR lets one Split call separate the lines.
					string	strAnswer = strResponse.Replace(CRLF, "\r");
					string[]	strs = strAnswer.Split(new char[] {'\r'});
					// Index 0 is the status line, and the "." terminator and a trailing empty
					// string follow the entries; e.g. "+OK\r\n1 120\r\n2 340\r\n.\r\n" splits into
					// 5 parts and Math.Min(2, 4) keeps "1 120" and "2 340" unparsed.
					int	intLines = Math.Min(intCount, strs.Length - 1);
					astrListMail = new String[intLines];
					for (int intLine = 0; intLine < intLines; intLine ++)
					{
						astrListMail[intLine] = strs[intLine + 1];
					}
				}
				else
				{
					astrListMail = null;
				}
			}
			else
			{
				astrListMail = null;
			}
			return astrListMail;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일의 헤더를 받는다
		/// </summary>
		public string ReceiveMessageHeader(int targetNum, System.Text.Encoding enc)
		{
			string	strResponse	= "";
			string	strRetCode	= "";
			// TOP with 0 body lines asks for the header only.
			SendText("TOP "+targetNum.ToString()+" 0"+CRLF);
			strResponse = this.ReceiveMultiLineText(enc);
			if (strResponse.StartsWith("+OK"))
			{
				int	intStatusEnd = strResponse.IndexOf(CRLF);
				// Drops the status line together with its CRLF.
				strResponse = strResponse.Substring(intStatusEnd + CRLF.Length);
				// Removing the last five characters strips the final line's CRLF plus "." CRLF;
				// e.g. "H: v\r\n\r\n.\r\n" becomes "H: v\r\n".
				int	intLen = (CRLF.Length) + (CRLF.Length) + 1;
				strRetCode = strResponse.Substring(0, strResponse.Length - intLen);
			}
			else
			{
				strRetCode = "";
			}
			return strRetCode;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일의 헤더를 받는다
		/// </summary>
		public string ReceiveMessageHeader(int targetNum)
		{
			// ASCII decoding turns every byte above 127 into '?', so 8-bit headers need the
			// overload that takes an encoding.
			return this.ReceiveMessageHeader(targetNum, System.Text.Encoding.ASCII);
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일을 받는다
		/// </summary>
		public string ReceiveMessage(int targetNum, System.Text.Encoding enc)
		{
			string	strResponse	= "";
			string	strRetCode	= "";
			SendText("RETR "+targetNum.ToString()+CRLF);
			strResponse = this.ReceiveMultiLineText(enc);
			if (strResponse.StartsWith("+OK"))
			{
				int	intStatusEnd = strResponse.IndexOf(CRLF);
				strResponse = strResponse.Substring(intStatusEnd + CRLF.Length);
				int	intLen = (CRLF.Length) + (CRLF.Length) + 1;
				// Same trimming as ReceiveMessageHeader: the status line and the last five
				// characters are removed.
				strRetCode = strResponse.Substring(0, strResponse.Length - intLen);
				if (!this.mblnLeaveMessage)
				{
					// The DELE reply is read and discarded so it does not sit in the stream ahead
					// of the next command's reply.
					SendText("DELE "+targetNum.ToString()+CRLF);
					this.ReceiveText();
				}
			}
			else
			{
				strRetCode = "";
			}
			return strRetCode;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일을 받는다
		/// </summary>
		public string ReceiveMessage(int targetNum)
		{
			return this.ReceiveMessage(targetNum, System.Text.Encoding.ASCII);
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 메일을 받는다(Byte배열로 취득)
		/// </summary>
		public byte[] ReceiveMessageBytes(int targetNum)
		{
			byte[]	arrResponse = null;
			byte[]	arrRetCode = null;
			SendText("RETR "+targetNum.ToString()+CRLF);
			arrResponse = this.ReceiveMultiLineBytes();
			string	strResponse = "";
			// Finds the first CR LF pair and decodes the bytes up to and including it as the
			// status line; ASCII uses one byte per character, so the string's length equals its
			// byte count.
			for (int intCount = 0; intCount < arrResponse.Length; intCount ++)
			{
				if (intCount > 0)
				{
					if (arrResponse[intCount - 1] == 0x0D && arrResponse[intCount] == 0x0A)
					{
						strResponse = System.Text.Encoding.ASCII.GetString(arrResponse, 0, intCount + 1);
						break;
					}
				}
			}
			if (strResponse.StartsWith("+OK"))
			{
				int	intHeadLen = strResponse.Length;
				// Keeps everything after the status line except the last 5 bytes, CRLF "." CRLF;
				// e.g. a 100-byte reply with a 20-byte status line yields 75 bytes.
				int	intLen = arrResponse.Length - intHeadLen - 5;
				arrRetCode = new byte[intLen];
				System.Array.Copy(arrResponse, intHeadLen, arrRetCode, 0, intLen);
				if (!this.mblnLeaveMessage)
				{
					SendText("DELE "+targetNum.ToString()+CRLF);
					this.ReceiveText();
				}
			}
			// Stays null when the status line is not +OK or when no CRLF was found.
			return arrRetCode;
		}
		//--------------------------------------------------------------------------------
		private void SendText(string text)
		{
			if (this.mNS == null)
			{
				return;
			}
			// Commands go out as ASCII, and Encoding.ASCII turns any non-ASCII character, for
			// instance in a password, into '?'.
			System.Text.Encoding	enc = System.Text.Encoding.ASCII;
			byte[]	data = enc.GetBytes(text);
			mNS.Write(data ,0 ,data.Length);	
		}
		//--------------------------------------------------------------------------------
		private string ReceiveText()
		{
			if (this.mNS == null)
			{
				return "";
			}
			string	retvalue = "";
			// Reads 1 KB at a time until the accumulated text ends with CRLF, so a reply split
			// across reads is joined; a read of 0 bytes ends the loop with whatever has arrived.
			byte[]	data = new byte[1024];
			System.Text.Encoding	enc = System.Text.Encoding.ASCII;
			do
			{
				// Lets the Windows Forms message loop run between reads; each Read still blocks up
				// to ReceiveTimeout and throws once it expires.
				Application.DoEvents();
				int	intBytes = mNS.Read(data ,0 ,data.Length);
				if (intBytes == 0)		// 서버가 연결을 끊었다
				{
					break;
				}
				retvalue += enc.GetString(data ,0 ,intBytes);
			}
			while (!retvalue.EndsWith(CRLF));
			return retvalue;
		}
		//--------------------------------------------------------------------------------
		private string ReceiveMultiLineText(System.Text.Encoding enc)
		{
			if (this.mNS == null)
			{
				return "";
			}
			string	retvalue = "";
			MemoryStream	ms = new MemoryStream();
			byte[]	data = new byte[1024*1024];
			// Holds the last five characters seen, so the terminator is found even when it is
			// split across reads: a read of 5 or more bytes replaces it with that read's last five
			// bytes, and a shorter read is appended.
			string	strLast = "";
			do
			{
				Application.DoEvents();
				int	intBytes = mNS.Read(data ,0 ,data.Length);
				ms.Write(data, 0, intBytes);
				if (intBytes >= 5)
				{
					strLast = System.Text.Encoding.ASCII.GetString(data, intBytes - 5, 5);
				}
				else
				{
					strLast += System.Text.Encoding.ASCII.GetString(data, 0, intBytes);
				}
				// 서버가 연결을 끊었거나, 한 줄의 에러 응답(-ERR)이 끝났다
				if (intBytes == 0 || (ms.GetBuffer()[0] == '-' && strLast.EndsWith(CRLF)))
				{
					break;
				}
			}
			while (!strLast.EndsWith(CRLF + "." + CRLF));
			// The reply is decoded only after all bytes have arrived, so multi-byte characters
			// split across reads stay whole; if enc throws, ASCII is tried, and if that also fails
			// an empty string is returned.
			try
			{
				retvalue = enc.GetString(ms.ToArray());
			}
			catch
			{
				try
				{
					retvalue = System.Text.Encoding.ASCII.GetString(ms.ToArray());
				}
				catch
				{
				}
			}
			ms.Close();
			ms = null;
			data = null;
			// Forces a collection after the 1 MB buffer and the stream have been dropped.
			GC.Collect();
			return retvalue;
		}
		//--------------------------------------------------------------------------------
		private byte[] ReceiveMultiLineBytes()
		{
			if (this.mNS == null)
			{
				// Returns null, not an empty array, when no connection is open.
				return null;
			}
			// Uses the same read loop and terminator check as ReceiveMultiLineText but returns the
			// raw bytes, status line and terminator included, leaving decoding to the caller.
			MemoryStream	ms =  new MemoryStream();
			byte[]	arrBuffer = new byte[1024*1024];
			string	strLast = "";
			do
			{
				Application.DoEvents();
				int	intBytes = mNS.Read(arrBuffer ,0 , arrBuffer.Length);
				ms.Write(arrBuffer, 0, intBytes);
				if (intBytes >= 5)
				{
					strLast = System.Text.Encoding.ASCII.GetString(arrBuffer, intBytes - 5, 5);
				}
				else
				{
					strLast += System.Text.Encoding.ASCII.GetString(arrBuffer, 0, intBytes);
				}
				// 서버가 연결을 끊었거나, 한 줄의 에러 응답(-ERR)이 끝났다
				if (intBytes == 0 || (ms.GetBuffer()[0] == '-' && strLast.EndsWith(CRLF)))
				{
					break;
				}
			}
			while (!strLast.EndsWith(CRLF + "." + CRLF));
			arrBuffer = null;
			GC.Collect();
			return ms.ToArray();
		}
		//--------------------------------------------------------------------------------
		private string GetApopResponse(string challenge)
		{
			MD5	md5 = new MD5CryptoServiceProvider();
			byte[]	inData;
			byte[]	outData;
			string	strRetCode;
			// The caller passes the greeting timestamp followed by the password, and both are
			// hashed as ASCII bytes.
			inData = System.Text.Encoding.ASCII.GetBytes(challenge);
			outData = md5.ComputeHash(inData);
			// BitConverter output such as "0A-1B-..." becomes lowercase hex without hyphens, 32
			// characters for the 16-byte MD5 digest.
			strRetCode = BitConverter.ToString(outData);		//ハイフン付き、大文字
			strRetCode = strRetCode.Replace("-", "").ToLower();
			return strRetCode;
		}
		//--------------------------------------------------------------------------------
	}
}
