// The three libraries as a caller uses them: writes a message with an attachment, sends it to the
// local Postfix, fetches it from the local Dovecot and prints what the reader finds in it. SysLog
// logs the steps, and a RemoteTranceObject.Server published on a loopback TCP remoting channel
// carries the state, read back through a proxy. Start the servers first (scripts/mail-servers.sh).
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using Alleza.Mail;
using RemoteTranceObject;
using SysLog;

namespace MailExample
{
	class Program
	{
		static int Main()
		{
			// The same ISO-2022-JP encoding builds, sends and reads back the message, so the
			// Japanese headers and text round-trip.
			Encoding jis = Encoding.GetEncoding("iso-2022-jp");
			string dir = Path.Combine(Path.GetTempPath(), "MailExample");
			Directory.CreateDirectory(dir);
			LOG.Init(true, dir, 200, "example");

			// The state object, shared over remoting and read through a proxy.
			Hashtable props = new Hashtable();
			// Port 0 lets the system pick a free port, and binding to loopback keeps the channel
			// local; machineName is the host put into the published URLs.
			props["port"] = 0;
			props["bindTo"] = "127.0.0.1";
			props["machineName"] = "127.0.0.1";
			TcpChannel channel = new TcpChannel(props, null, null);
			ChannelServices.RegisterChannel(channel, false);
			Server state = new Server();
			RemotingServices.Marshal(state, "State");
			// GetUrlsForUri returns the URL with the port actually chosen; field writes through
			// the proxy travel over the channel to the published state object.
			Server proxy = (Server)Activator.GetObject(typeof(Server), channel.GetUrlsForUri("State")[0]);
			proxy.m_stat_begin = true;

			string file = Path.Combine(dir, "報告.txt");
			File.WriteAllBytes(file, Encoding.UTF8.GetBytes("添付ファイルの中身です。"));
			AstMailMessageWriter writer = new AstMailMessageWriter(jis, AstTransferEncodingType._7bit);
			writer.Header.From = "監視 太郎 <user1@mail.test>";
			writer.Header.To = "user2@mail.test";
			writer.Header.Subject = "GuardExpress からのお知らせ";
			writer.Body.DisplayText = "監視の結果をお知らせします。\r\n報告を添付します。";
			writer.Body.AddPartMessage(file, jis, AstTransferEncodingType.base64);

			AstSMTP smtp = new AstSMTP();
			smtp.Server = "127.0.0.1";
			smtp.Port = 2525;
			smtp.Auth = true;
			smtp.AuthCramMd5 = true;
			smtp.UserId = "user1@mail.test";
			smtp.Password = "pass1";
			LOG.syslog("送信: {0}", writer.Header.Subject);
			// && skips sending when Connect fails, and Close runs either way.
			bool sent = smtp.Connect() && smtp.SendMessage(writer.GetMessage(), jis);
			smtp.Close();
			if (!sent)
			{
				Console.WriteLine("送信に失敗しました。");
				return 1;
			}
			proxy.m_status = 1;

			AstPOP pop = new AstPOP();
			pop.Server = "127.0.0.1";
			pop.Port = 11110;
			pop.UserId = "user2@mail.test";
			pop.Password = "pass2";
			pop.Apop = true;
			pop.LeaveMessage = false;
			string text = "";
			// Delivery is not instant, so this makes up to 50 logins 200 ms apart and stops once a
			// message has been read. If none arrives, text stays empty and the reader below parses
			// an empty message.
			for (int i = 0; i < 50 && text == ""; i++)
			{
				if (!pop.Connect())
				{
					Console.WriteLine("受信に失敗しました。");
					return 1;
				}
				int count = pop.GetMessageCount();
				if (count > 0)
				{
					proxy.m_adr_cnt = count;
					// The count is also the number of the newest message, which is the one read;
					// with LeaveMessage false it is deleted from the mailbox after reading.
					text = pop.ReceiveMessage(count, jis);
				}
				pop.Close();
				Thread.Sleep(200);
			}
			LOG.syslog("受信: {0} 文字", text.Length);
			proxy.m_status = 2;

			AstMailMessageReader reader = new AstMailMessageReader(text, jis);
			Console.WriteLine("From:    " + reader.Header.From);
			Console.WriteLine("To:      " + reader.Header.To);
			Console.WriteLine("Subject: " + reader.Header.Subject);
			Console.WriteLine("Date:    " + reader.Header.Date);
			Console.WriteLine("受信日時: " + reader.Header.LastReceivedDate);
			Console.WriteLine("本文:\r\n" + reader.Body.DisplayText);
			// A single-part message has no part readers, so the null check is needed before the
			// loop.
			if (reader.Body.PartMessageReaders != null)
			{
				foreach (AstMailMessageReader part in reader.Body.PartMessageReaders)
				{
					// Parts without a file name are the body text, already printed through
					// DisplayText.
					if (part.Header.FileName != "")
					{
						// The attachment was written as UTF-8 bytes, so decoding them the same way
						// shows the original text.
						Console.WriteLine("添付: " + part.Header.FileName + " (" + part.Body.BinaryValue.Length + " バイト): "
							+ Encoding.UTF8.GetString(part.Body.BinaryValue));
					}
				}
			}
			Console.WriteLine("状態 (proxy から): status={0} begin={1} count={2}", proxy.m_status, proxy.m_stat_begin, proxy.m_adr_cnt);

			LOG.Stop();
			// The log file name is the prefix given to LOG.Init plus the current date.
			Console.WriteLine("ログ: " + Path.Combine(dir, "example-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
			RemotingServices.Disconnect(state);
			ChannelServices.UnregisterChannel(channel);
			return 0;
		}
	}
}
