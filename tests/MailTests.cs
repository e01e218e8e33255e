/*
 * xUnit tests of the Alleza.Mail classes: message writing and reading round trips, sending over
 * SMTP with and without authentication, and fetching over POP3 with and without APOP. They also
 * cover error and disconnect handling and the static helpers of AstMailMessageAnalyzeTool. Network
 * tests use local SMTP and POP3 servers on loopback ports and delete what they fetch, so the
 * mailboxes stay empty between tests. Small helpers build configured clients, poll until delivery
 * arrives, and run a scripted loopback peer that ends its side early. EndsSoon checks that a call
 * returns within ten seconds instead of hanging.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Alleza.Mail;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Alleza.Mail. Sending and receiving talk to the local Postfix (127.0.0.1:2525) and Dovecot
	/// (127.0.0.1:11110) that scripts/mail-servers.sh starts; each test leaves the mailboxes empty.
	/// </summary>
	public class MailTests : IDisposable
	{
		private static readonly Encoding Jis = Encoding.GetEncoding("iso-2022-jp");
		/// <summary>
		/// xUnit builds a new instance for each test, so every test writes its files into its own
		/// folder, removed in Dispose.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));

		public MailTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private string WriteFile(string name, byte[] data)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllBytes(path, data);
			return path;
		}

		private static byte[] SomeBytes(int count)
		{
			byte[] data = new byte[count];
			// The cast wraps modulo 256; for example, i = 40 gives 280, stored as 24. The data
			// thus covers many byte values and is not text.
			for (int i = 0; i < count; i++) data[i] = (byte)(i * 7);
			return data;
		}

		private static AstPOP Pop(int user, bool apop, string password = null)
		{
			AstPOP pop = new AstPOP();
			pop.Server = "127.0.0.1";
			pop.Port = 11110;
			pop.Timeout = 20000;
			pop.UserId = "user" + user + "@mail.test";
			// An explicit password overrides the one built from the user number.
			pop.Password = password ?? "pass" + user;
			pop.Apop = apop;
			return pop;
		}

		/// <summary>Logs in until the delivered message is there (delivery is not instant).</summary>
		private static AstPOP WaitForMail(int user, bool apop)
		{
			// Makes up to 100 logins 100 ms apart; the returned client stays connected and the
			// caller closes it. A mailbox still empty after that throws TimeoutException.
			for (int i = 0; i < 100; i++)
			{
				AstPOP pop = Pop(user, apop);
				Assert.True(pop.Connect());
				if (pop.GetMessageCount() > 0) return pop;
				pop.Close();
				Thread.Sleep(100);
			}
			throw new TimeoutException("no mail for user" + user);
		}

		private static int CountMail(int user)
		{
			// Logs in without APOP just to read the count, then disconnects.
			AstPOP pop = Pop(user, false);
			Assert.True(pop.Connect());
			int count = pop.GetMessageCount();
			pop.Close();
			return count;
		}

		private static AstSMTP Smtp()
		{
			AstSMTP smtp = new AstSMTP();
			smtp.Server = "127.0.0.1";
			smtp.Port = 2525;
			smtp.Timeout = 20000;
			return smtp;
		}

		/// <summary>
		/// A loopback peer that sends the text and then ends its side of the connection, so the
		/// client's reads reach the end of the stream; it reads what comes until the client closes.
		/// </summary>
		private static int PeerThatEnds(string text)
		{
			// Port 0 gets a free port, read back from LocalEndpoint once listening.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Thread peer = new Thread(delegate ()
			{
				using (Socket socket = listener.AcceptSocket())
				{
					// Stops listening after the single connection, so only one client is served.
					listener.Stop();
					socket.Send(Encoding.ASCII.GetBytes(text));
					// Shutting down the send side gives the client's reads end of stream while the
					// socket stays open for what the client writes.
					socket.Shutdown(SocketShutdown.Send);
					socket.ReceiveTimeout = 10000;
					// Drains until the client closes, when Receive returns 0, or until the 10 s
					// receive timeout throws, which is swallowed.
					try { while (socket.Receive(new byte[1024]) > 0) { } } catch (SocketException) { }
				}
			});
			// A background thread, so a peer still blocked cannot keep the test process alive.
			peer.IsBackground = true;
			peer.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		/// <summary>Runs the call on a thread of its own and fails unless it ends within 10 s.</summary>
		private static bool EndsSoon(Func<bool> call)
		{
			bool result = false;
			Exception error = null;
			// The result and any exception are stored from the worker thread and read only after
			// Join succeeds.
			Thread thread = new Thread(delegate () { try { result = call(); } catch (Exception e) { error = e; } });
			thread.IsBackground = true;
			thread.Start();
			// A call that does not return within 10 s fails here while its thread runs on in the
			// background. A thrown exception fails the next check instead of counting as false.
			Assert.True(thread.Join(10000), "the call still waits");
			Assert.Null(error);
			return result;
		}

		[Fact]
		public void Writer_FoldedToListAndAttachment_ReadBack()
		{
			byte[] data = SomeBytes(300);
			AstMailMessageWriter writer = new AstMailMessageWriter(Jis, AstTransferEncodingType._7bit);
			writer.Header.From = "山田 太郎 <user1@mail.test>";
			writer.Header.To = "a@mail.test, \"Doe, J\" <b@mail.test>, 鈴木 <c@mail.test>";
			writer.Header.Subject = "件名";
			writer.Header.AddHeader("X-Mailer: GuardExpress");
			writer.Body.DisplayText = "本文\r\n.で始まる行";
			writer.Body.AddPartMessage(WriteFile("添付.bin", data), Jis, AstTransferEncodingType.base64);
			string message = writer.GetMessage();
			// The To list is folded after each comma onto lines starting with a space. The quoted
			// comma inside the display name does not split it, and the non-ASCII display name
			// becomes a B encoded word named by the charset's web name.
			Assert.Contains("To: a@mail.test,\r\n \"Doe, J\" <b@mail.test>,\r\n =?" + Jis.WebName + "?B?", message);

			AstMailMessageReader reader = new AstMailMessageReader(message, Jis);
			Assert.Equal("山田 太郎 <user1@mail.test>", reader.Header.From);
			Assert.Equal("件名", reader.Header.Subject);
			// Only the bare addresses are extracted from the decoded To text, in order.
			Assert.Equal(new string[] { "a@mail.test", "b@mail.test", "c@mail.test" }, AstMailMessageAnalyzeTool.GetMailAddressArray(reader.Header.To));
			Assert.Contains("鈴木 <c@mail.test>", reader.Header.To);
			// Header names are looked up without case.
			Assert.Equal("GuardExpress", reader.Header.GetHeaderValue("x-mailer"));
			// An attachment makes the message multipart/mixed, with the text as part 0 and the
			// file as part 1.
			Assert.StartsWith("multipart/mixed", reader.Header.Content_Type);
			AstMailMessageReader[] parts = reader.Body.PartMessageReaders;
			Assert.Equal(2, parts.Length);
			Assert.Equal("本文\r\n.で始まる行", parts[0].Body.DisplayText);
			// The top-level DisplayText of a multipart message is the text of its first part, and
			// the line starting with a dot survives.
			Assert.Equal("本文\r\n.で始まる行", reader.Body.DisplayText);
			Assert.Equal("添付.bin", parts[1].Header.FileName);
			// The 300 bytes come back equal after base64 encoding and decoding.
			Assert.Equal(data, parts[1].Body.BinaryValue);

			// A single-part message declares its charset and transfer encoding itself.
			writer = new AstMailMessageWriter(Jis, AstTransferEncodingType.quoted_printable);
			writer.Body.DisplayText = "x";
			reader = new AstMailMessageReader(writer.GetMessage(), Jis);
			Assert.Equal(Jis.WebName, reader.Header.CharSet);
			Assert.Equal("quoted-printable", reader.Header.Content_Transfer_Encoding);
		}

		[Fact]
		public void SendWithHelo_FetchFromEachRecipient_ReadBack()
		{
			// 5000 bytes make the attachment span many base64 lines.
			byte[] data = SomeBytes(5000);
			AstMailMessageWriter writer = new AstMailMessageWriter(Jis, AstTransferEncodingType._7bit);
			writer.Header.From = "山田 太郎 <taro@mail.test>";
			writer.Header.To = "user1@mail.test";
			writer.Header.Cc = "user2@mail.test";
			// The Bcc recipient gets the message but must not appear in what is sent.
			writer.Header.Bcc = "user3@mail.test";
			writer.Header.Subject = "テスト送信";
			writer.Body.DisplayText = "こんにちは\r\n.ドットの行";
			writer.Body.AddPartMessage(WriteFile("資料.bin", data), Jis, AstTransferEncodingType.base64);

			AstSMTP smtp = Smtp();
			Assert.True(smtp.Connect());
			Assert.True(smtp.SendMessage(writer.GetMessage(), Jis));
			Assert.True(smtp.Close());

			// To: count, list, header, then the whole message read back.
			AstPOP pop = WaitForMail(1, false);
			Assert.Equal(1, pop.GetMessageCount());
			string[] list = pop.GetMessageList();
			Assert.Single(list);
			// Each listing line starts with the message number and a space.
			Assert.StartsWith("1 ", list[0]);
			// ReceiveMessageHeader returns only the header, so the parsed body source is empty.
			AstMailMessageReader header = new AstMailMessageReader(pop.ReceiveMessageHeader(1, Jis), Jis);
			Assert.Equal("テスト送信", header.Header.Subject);
			Assert.Equal("", header.Body.SrcText);
			AstMailMessageReader reader = new AstMailMessageReader(pop.ReceiveMessage(1, Jis), Jis);
			pop.Close();
			Assert.Equal("山田 太郎 <taro@mail.test>", reader.Header.From);
			Assert.Equal("user1@mail.test", reader.Header.To);
			Assert.Equal("user2@mail.test", reader.Header.Cc);
			// Bcc is stripped: there is no header and no trace of that address anywhere in the
			// source.
			Assert.Equal("", reader.Header.Bcc);
			Assert.DoesNotContain("user3", reader.SrcMessage);
			// The receiving server adds Received headers, from which LastReceivedDate is taken.
			Assert.NotEmpty(reader.Header.Received);
			Assert.NotEqual("", reader.Header.LastReceivedDate);
			// The dot line shows that dot-stuffing on send is undone on receive.
			Assert.Equal("こんにちは\r\n.ドットの行", reader.Body.DisplayText);
			Assert.Equal("資料.bin", reader.Body.PartMessageReaders[1].Header.FileName);
			Assert.Equal(data, reader.Body.PartMessageReaders[1].Body.BinaryValue);

			// Cc: the message as bytes; LeaveMessage false deletes it after reading.
			pop = WaitForMail(2, false);
			pop.LeaveMessage = false;
			// The raw bytes are decoded with the same encoding to read the subject; the message is
			// deleted because LeaveMessage is false.
			byte[] raw = pop.ReceiveMessageBytes(1);
			pop.Close();
			Assert.Equal("テスト送信", new AstMailMessageReader(Jis.GetString(raw), Jis).Header.Subject);
			Assert.Equal(0, CountMail(2));

			// Bcc: delivered, though no Bcc line was sent.
			foreach (int user in new int[] { 3, 1 })
			{
				pop = WaitForMail(user, false);
				pop.LeaveMessage = false;
				Assert.Equal("テスト送信", new AstMailMessageReader(pop.ReceiveMessage(1, Jis), Jis).Header.Subject);
				pop.Close();
				Assert.Equal(0, CountMail(user));
			}
		}

		[Theory]
		[InlineData("CRAM-MD5")]
		[InlineData("LOGIN")]
		[InlineData("PLAIN")]
		public void SendWithAuth_FetchWithApop(string method)
		{
			AstSMTP smtp = Smtp();
			smtp.Auth = true;
			// Exactly one method flag is true per case, so each run exercises one AUTH method.
			smtp.AuthCramMd5 = method == "CRAM-MD5";
			smtp.AuthLogin = method == "LOGIN";
			smtp.AuthPlain = method == "PLAIN";
			smtp.UserId = "user1@mail.test";
			// A wrong password makes Connect fail, showing that authentication is really checked.
			smtp.Password = "wrong";
			Assert.False(smtp.Connect());
			smtp.Close();

			smtp.Password = "pass1";
			Assert.True(smtp.Connect());
			// The overloads without an encoding are used for this plain ASCII message.
			Assert.True(smtp.SendMessage("From: user1@mail.test\r\nTo: user2@mail.test\r\nSubject: " + method + "\r\n\r\nbody\r\n"));
			smtp.Close();

			// The message is fetched with APOP login; its subject names the method, tying it to
			// this run.
			AstPOP pop = WaitForMail(2, true);
			pop.LeaveMessage = false;
			AstMailMessageReader reader = new AstMailMessageReader(pop.ReceiveMessage(1));
			pop.Close();
			Assert.Equal(method, reader.Header.Subject);
			Assert.Equal("body\r\n", reader.Body.DisplayText);
		}

		[Fact]
		public void Smtp_AuthOnTheLastEhloLine_PeerEndingMidReply()
		{
			// Postfix on 2526 ends its EHLO reply with "250 AUTH ...".
			AstSMTP smtp = Smtp();
			// The server on this port ends its EHLO reply with AUTH on the final 250 line, which
			// Connect must still read as offered.
			smtp.Port = 2526;
			smtp.Auth = true;
			smtp.AuthPlain = true;
			smtp.UserId = "user1@mail.test";
			smtp.Password = "pass1";
			Assert.True(smtp.Connect());
			smtp.Close();

			smtp = Smtp();
			// A greeting with no line end followed by end of stream must make Connect fail within
			// 10 s rather than wait for more.
			smtp.Port = PeerThatEnds("220 no line end");
			Assert.False(EndsSoon(smtp.Connect));
			smtp.Close();
		}

		[Fact]
		public void Pop_WrongPasswordErrorRepliesAndPeerEnding()
		{
			AstPOP pop = Pop(1, false, "wrong");
			// A wrong password fails the POP3 login.
			Assert.False(pop.Connect());
			pop.Close();
			// The right password still logs in (and ends the server's delay for this address).
			pop = Pop(1, false);
			Assert.True(pop.Connect());
			// No message 9: each request gets a one-line -ERR.
			Assert.Equal("", pop.ReceiveMessageHeader(9));
			Assert.Equal("", pop.ReceiveMessage(9));
			Assert.Null(pop.ReceiveMessageBytes(9));
			Assert.Equal(0, pop.GetMessageCount());
			pop.Close();

			pop = Pop(1, false);
			// After the greeting the peer ends, so login gets no reply and Connect fails; reads
			// afterwards must return empty or null promptly.
			pop.Port = PeerThatEnds("+OK ready\r\n");
			Assert.False(EndsSoon(pop.Connect));
			Assert.True(EndsSoon(() => pop.ReceiveMessage(1) == ""));
			Assert.True(EndsSoon(() => pop.ReceiveMessageBytes(1) == null));
			pop.Close();
		}

		[Fact]
		public void Reader_MultipartWithQuotedPrintableAndHtml_ReceivedAndRecipients()
		{
			// The HTML part is UTF-8 text in base64, with entities and tags the reader has to turn
			// into plain text.
			string html = Convert.ToBase64String(Encoding.UTF8.GetBytes("<p>caf&eacute; &amp; tea</p><br>bye"));
			// Two To lines are joined with a comma and a space. The last Received header, folded
			// onto a tab line, gives LastReceivedDate. The Q-encoded subject turns _ into a space.
			// The boundary parameter is quoted on a continuation line, and the preamble before the
			// first boundary is ignored. The plain part ends with a soft line break and a
			// dot-stuffed line.
			string message = "Received: from b by c; Tue, 5 Mar 2024 10:00:00 +0900\r\n"
				+ "Received: from a by b;\r\n\tMon, 4 Mar 2024 09:00:00 +0900\r\n"
				+ "To: x@mail.test\r\nTo: y@mail.test\r\nCc: z@mail.test\r\nBcc: w@mail.test\r\n"
				+ "Subject: =?utf-8?Q?caf=C3=A9_au_lait?=\r\n"
				+ "Content-Type: multipart/alternative;\r\n boundary=\"b.1\"\r\n\r\n"
				+ "preamble\r\n--b.1\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n"
				+ "caf=C3=A9 =\r\nau lait\r\n..end\r\n"
				+ "--b.1\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + html + "\r\n"
				+ "--b.1--\r\n";
			AstMailMessageReader reader = new AstMailMessageReader(message);
			Assert.Equal("x@mail.test, y@mail.test", reader.Header.To);
			Assert.Equal("z@mail.test", reader.Header.Cc);
			Assert.Equal("w@mail.test", reader.Header.Bcc);
			Assert.Equal("café au lait", reader.Header.Subject);
			Assert.Equal(2, reader.Header.Received.Length);
			Assert.Equal("Mon, 4 Mar 2024 09:00:00 +0900", reader.Header.LastReceivedDate);
			Assert.Equal("b.1", reader.Header.Boundary);

			Assert.Equal(2, reader.Body.PartMessages.Length);
			AstMailMessageReader.AstBody text = reader.Body.PartMessageReaders[0].Body;
			// The soft break, an = at a line end, joins the two lines, =C3=A9 decodes as UTF-8,
			// and the doubled dot is reduced to one.
			Assert.Equal("café au lait\r\n.end", text.DisplayText);
			Assert.Equal(text.DisplayText, reader.Body.DisplayText);
			// The quotes around the charset value are removed.
			Assert.Equal("utf-8", reader.Body.PartMessageReaders[1].Header.CharSet);
			// Entities are decoded, and the p and br tags become line breaks with the tags
			// dropped, as the expected text shows.
			Assert.Equal("\r\ncafé & tea\r\n\r\nbye", reader.Body.PartMessageReaders[1].Body.DisplayText);

			// The blank line first: no header, all body. No blank line: all header.
			AstMailMessageReader bodyOnly = new AstMailMessageReader("\r\n\r\nonly body");
			Assert.Null(bodyOnly.Header.Headers);
			Assert.Equal("only body", bodyOnly.Body.DisplayText);
			// Text with no blank line is all header, and the body is empty.
			AstMailMessageReader headerOnly = new AstMailMessageReader("Subject: s\r\nTo: t@mail.test");
			Assert.Equal("s", headerOnly.Header.Subject);
			Assert.Equal("", headerOnly.Body.DisplayText);
			// A base64 body that does not decode is shown as it is.
			AstMailMessageReader bad = new AstMailMessageReader("Content-Transfer-Encoding: base64\r\n\r\n***");
			Assert.Null(bad.Body.BinaryValue);
			Assert.Equal("***", bad.Body.DisplayText);
		}

		[Fact]
		public void AnalyzeTool_HeadersParametersAndDates()
		{
			// A line starting with a space or tab continues the previous header and stays in it
			// with its line break. The final line break is dropped, and empty input gives null.
			Assert.Equal(new string[] { "A: 1", "B: 2,\r\n 3\r\n\tx", "C: 4" }, AstMailMessageAnalyzeTool.ConvertToHeaderArray("A: 1\r\nB: 2,\r\n 3\r\n\tx\r\nC: 4\r\n"));
			Assert.Null(AstMailMessageAnalyzeTool.ConvertToHeaderArray(""));
			// Unfolding removes the line break and the leading space of the continuation.
			Assert.Equal("B: 2,3", AstMailMessageAnalyzeTool.ConvertToSingleLineHeader("B: 2,\r\n 3"));
			// The name ends at the first colon and the value is the rest, trimmed; text without a
			// colon has an empty name.
			Assert.Equal("X-A", AstMailMessageAnalyzeTool.GetHeaderName("X-A: b:c"));
			Assert.Equal("b:c", AstMailMessageAnalyzeTool.GetHeaderValue("X-A:  b:c "));
			Assert.Equal("", AstMailMessageAnalyzeTool.GetHeaderName("no colon"));

			// Parameter names match without case, a quoted value may hold a semicolon, and spaces
			// around = are allowed.
			Assert.Equal("a;b.txt", AstMailMessageAnalyzeTool.GetParameterValue("attachment; FileName=\"a;b.txt\"", "filename"));
			Assert.Equal("us-ascii", AstMailMessageAnalyzeTool.GetParameterValue("text/plain; charset=us-ascii; format=flowed", "charset"));
			Assert.Equal("", AstMailMessageAnalyzeTool.GetParameterValue("text/plain", "charset"));
			Assert.Equal("x.txt", AstMailMessageAnalyzeTool.GetParameterValue("attachment; filename = \"x.txt\"", "filename"));
			Assert.Equal("us-ascii", AstMailMessageAnalyzeTool.GetParameterValue("text/plain; charset = us-ascii", "charset"));

			// The date text is taken from after the semicolon and ends where the date pattern
			// ends, so trailing words are dropped. Forms with and without weekday and seconds are
			// both found, and text in another date layout gives an empty string.
			Assert.Equal("5 Mar 2014 10:20 +0900", AstMailMessageAnalyzeTool.GetRfcDateText("Received; 5 Mar 2014 10:20 +0900 x"));
			Assert.Equal("Wed, 05 Mar 2014 10:20:30 GMT", AstMailMessageAnalyzeTool.GetRfcDateText("by x; Wed, 05 Mar 2014 10:20:30 GMT"));
			Assert.Equal("", AstMailMessageAnalyzeTool.GetRfcDateText("2014-03-05"));
		}

		[Fact]
		public void AnalyzeTool_EncodedWordsAndAddresses()
		{
			// Non-ASCII text becomes one B encoded word, while ASCII-only text is returned
			// unchanged.
			string word = AstMailMessageAnalyzeTool.ConvertToEncodedHeader("日本語", Jis);
			Assert.Matches(@"^=\?" + Jis.WebName + @"\?B\?[A-Za-z0-9+/=]+\?=$", word);
			Assert.Equal("ascii", AstMailMessageAnalyzeTool.ConvertToEncodedHeader("ascii", Jis));
			// An encoded word inside other text is decoded in place. Q encoding is read with a
			// lowercase q and _ as a space, and an undecodable word is kept as it is.
			Assert.Equal("件: 日本語 です", AstMailMessageAnalyzeTool.ConvertToDecodedHeader("件: " + word + " です"));
			Assert.Equal("a b", AstMailMessageAnalyzeTool.ConvertToDecodedHeader("=?us-ascii?q?a_b?="));
			Assert.Equal("=?utf-8?B?***?=", AstMailMessageAnalyzeTool.ConvertToDecodedHeader("=?utf-8?B?***?="));

			// Commas inside quotes do not split addresses, and empty input gives null.
			Assert.Equal(new string[] { "\"Doe, J\" <j@x.test>", "k@x.test" }, AstMailMessageAnalyzeTool.ConvertToAddressCommentArray("\"Doe, J\" <j@x.test>, k@x.test"));
			Assert.Null(AstMailMessageAnalyzeTool.ConvertToAddressCommentArray(""));
			// A leading comment is moved after its address; non-ASCII comments are encoded and
			// ASCII ones kept. Entries are joined with a comma and a folded line, and a quoted
			// ASCII display name is left alone.
			Assert.Equal("k@x.test (" + AstMailMessageAnalyzeTool.ConvertToEncodedHeader("鈴木", Jis) + "),\r\n m@x.test (Mori)",
				AstMailMessageAnalyzeTool.ConvertToEncodedAddressText("(鈴木) k@x.test, m@x.test (Mori)", Jis));
			Assert.Equal("\"<b>\" <b@x.test>", AstMailMessageAnalyzeTool.ConvertToEncodedAddressText("\"<b>\" <b@x.test>", Jis));
			Assert.Equal("", AstMailMessageAnalyzeTool.ConvertToEncodedAddressText("", Jis));
			Assert.Equal(new string[] { "a@x.test", "b.c@y.x.test" }, AstMailMessageAnalyzeTool.GetMailAddressArray("A <a@x.test>, b.c@y.x.test"));
			// Text without any address gives null, and an address inside angle brackets is not a
			// bare mail address.
			Assert.Null(AstMailMessageAnalyzeTool.GetMailAddressArray("nobody"));
			Assert.True(AstMailMessageAnalyzeTool.IsMailAddress("a@x.test"));
			Assert.False(AstMailMessageAnalyzeTool.IsMailAddress("<a@x.test>"));
			Assert.False(AstMailMessageAnalyzeTool.IsAsciiCharOnly("aé"));
		}

		[Fact]
		public void AnalyzeTool_DotsHashesAndRegex()
		{
			// Lines starting with a dot get a second dot, and lone LF or CR become CRLF; text
			// without such lines is returned untouched, line ends included.
			Assert.Equal("..a\r\n..b\r\nc", AstMailMessageAnalyzeTool.ConvertToDoubleDotStart(".a\n.b\rc"));
			Assert.Equal("a\nb", AstMailMessageAnalyzeTool.ConvertToDoubleDotStart("a\nb"));
			// The reverse drops one leading dot per line, and TrimEndCRLF removes every trailing
			// CRLF pair.
			Assert.Equal(".a\r\n.b", AstMailMessageAnalyzeTool.ConvertToSingleDotStart("..a\r\n..b"));
			Assert.Equal("a", AstMailMessageAnalyzeTool.TrimEndCRLF("a\r\n\r\n"));

			// The hash is lower-case hex, and hashing the same bytes from a file gives the same
			// text.
			Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", AstMailMessageAnalyzeTool.GetHashString("abc", Encoding.ASCII));
			string abc = WriteFile("abc.txt", Encoding.ASCII.GetBytes("abc"));
			Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", AstMailMessageAnalyzeTool.GetFileHashString(abc));
			// The file is closed again: it can be opened for writing alone.
			File.Open(abc, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			// A missing file or null bytes hash to an empty string.
			Assert.Equal("", AstMailMessageAnalyzeTool.GetFileHashString(Path.Combine(dir, "none")));
			Assert.Equal("", AstMailMessageAnalyzeTool.GetHashString((byte[])null));

			// Every regex metacharacter is escaped, so the pattern matches the text literally
			// inside a longer string. A changed character where . would match anything does not
			// match.
			string escaped = AstMailMessageAnalyzeTool.GetEscapedRegexText(@"a.b*c\(d)[e]{f}+?|$^");
			Assert.Matches(escaped, @"xa.b*c\(d)[e]{f}+?|$^y");
			Assert.DoesNotMatch(escaped, @"aXb*c\(d)[e]{f}+?|$^");

			// 100 bytes make 34 four-character groups, 136 characters, broken into a 76-character
			// line and a 60-character line with CRLF.
			string base64 = AstMailMessageAnalyzeTool.ConvertToBase64String(WriteFile("100.bin", SomeBytes(100)));
			Assert.Equal(new int[] { 76, 60 }, Array.ConvertAll(base64.Split(new string[] { "\r\n" }, StringSplitOptions.None), s => s.Length));
			// A missing file gives an empty string.
			Assert.Equal("", AstMailMessageAnalyzeTool.ConvertToBase64String(Path.Combine(dir, "none")));
		}
	}
}
