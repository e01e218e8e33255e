/*
 * xUnit tests that run the Alleza.Tool helpers, the SysLog LOG logger and
 * RemoteTranceObject.Server against real files, WinForms forms and a loopback TCP remoting
 * channel. xUnit builds a new class instance for each test, so each test gets its own temporary
 * folder: the constructor creates it and Dispose deletes it with everything inside. The dialog
 * test relies on a WinForms timer firing inside the modal dialog's message loop to cancel it. The
 * remoting test reaches one published instance through a proxy.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Alleza.Tool;
using SysLog;
using Xunit;

namespace Tests
{
	/// <summary>Alleza.Tool, SysLog and RemoteTranceObject.</summary>
	public class ToolTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps the folders of different tests apart.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "tool-" + Guid.NewGuid().ToString("N"));

		public ToolTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void QuotedPrintable_EncodeAndDecode()
		{
			AstQuotedPrintable qp = new AstQuotedPrintable();
			Encoding sjis = Encoding.GetEncoding("Shift_JIS");
			string text = "日本語のテキスト a=b\r\n二行目";
			string encoded = qp.EncodeFromString(text, sjis);
			// The pattern allows exactly one CRLF, so this short text must get no soft break, and
			// every other character must be printable ASCII or a space.
			Assert.Matches(@"^[!-~ ]*\r\n[!-~]*$", encoded);
			// '=' is the escape marker itself, so a literal '=' is written as =3D.
			Assert.Contains("a=3Db", encoded);
			Assert.Equal(text, qp.DecodeToSting(encoded, sjis));

			// A long line is split by soft breaks into lines of at most 76, never inside an escape.
			string longText = new string('é', 60) + new string('x', 10);
			// The 60 'é' are 120 UTF-8 bytes, each written as a three-character escape, so the 370
			// encoded characters cannot fit in four lines of at most 76.
			encoded = qp.EncodeFromString(longText, Encoding.UTF8);
			string[] lines = encoded.Split(new string[] { "=\r\n" }, StringSplitOptions.None);
			Assert.True(lines.Length > 4);
			foreach (string line in lines)
			{
				Assert.InRange(line.Length, 1, 76);
				// Each piece must consist only of whole =XX escapes or characters other than '=',
				// which shows that no break fell inside an escape.
				Assert.Matches(@"^(=[0-9A-F]{2}|[^=])*$", line);
			}
			Assert.Equal(longText, qp.DecodeToSting(encoded, Encoding.UTF8));

			// Blanks and tabs stay, except at the end of a line.
			Assert.Equal("a b\tc=20\r\nd=09", qp.EncodeFromString("a b\tc \nd\t", Encoding.ASCII));
			Assert.Equal("", qp.EncodeFromString("", Encoding.ASCII));
			// The soft break "=\r\n" joins b and c, the hard CRLF stays, and =20 decodes to a
			// space.
			Assert.Equal("a\r\nbc d", qp.DecodeToSting("a\r\nb=\r\nc=20d", Encoding.ASCII));
			// A bad escape is kept as it stands.
			Assert.Equal("a=ZZb", qp.DecodeToSting("a=ZZb", Encoding.ASCII));
		}

		[Fact]
		public void Cryptogram_RoundTripAndWrongKey()
		{
			AstCryptogram des = new AstCryptogram();
			byte[] key = Encoding.ASCII.GetBytes("k3y!k3y!");
			byte[] plain = Encoding.UTF8.GetBytes("パスワード secret");
			byte[] secret = des.Encrypt(plain, key);
			Assert.NotEqual(plain, secret);
			// The output is whole 8-byte blocks, matching the 8-byte key.
			Assert.Equal(0, secret.Length % 8);
			Assert.Equal(plain, des.Decrypt(secret, key));

			// A wrong key may throw CryptographicException or return other bytes; if it throws,
			// other stays null and still differs from plain.
			byte[] other = null;
			try
			{
				other = des.Decrypt(secret, Encoding.ASCII.GetBytes("otherkey"));
			}
			catch (CryptographicException)
			{
			}
			Assert.NotEqual(plain, other);
		}

		[Fact]
		public void ArrayAndBoolCount()
		{
			// Growing pads with default values, shrinking cuts off the tail, and a null source
			// gives an array of defaults of the new length.
			Assert.Equal(new int[] { 1, 2, 0, 0 }, AstArray.ConvertArrayLength(new int[] { 1, 2 }, 4));
			Assert.Equal(new string[] { "a", "b" }, AstArray.ConvertArrayLength(new string[] { "a", "b", "c" }, 2));
			Assert.Equal(new object[3], AstArray.ConvertArrayLength((object[])null, 3));

			AstBoolCount count = new AstBoolCount();
			// Each assignment to Entry adds to either the true count or the false count.
			count.Entry = true;
			count.Entry = false;
			count.Entry = true;
			Assert.Equal(2, count.TrueCount);
			Assert.Equal(1, count.FalseCount);
			count.Reset();
			Assert.Equal(0, count.TrueCount + count.FalseCount);
		}

		[Fact]
		public void ControlManager_SelectsTheMatchingComboItem()
		{
			ComboBox combo = new ComboBox();
			combo.Items.AddRange(new object[] { "apple", "banana", "cherry" });
			// "ban" matches "banana" by prefix; empty text selects the first item, and text with
			// no match clears the selection.
			combo.Text = "ban";
			AstControlManager.SetComboBoxMatchingItem(combo);
			Assert.Equal(1, combo.SelectedIndex);
			combo.Text = "";
			AstControlManager.SetComboBoxMatchingItem(combo);
			Assert.Equal(0, combo.SelectedIndex);
			combo.Text = "kiwi";
			AstControlManager.SetComboBoxMatchingItem(combo);
			Assert.Equal(-1, combo.SelectedIndex);
			// An empty combo with no text selects nothing.
			combo = new ComboBox();
			AstControlManager.SetComboBoxMatchingItem(combo);
			Assert.Equal(-1, combo.SelectedIndex);
		}

		[Fact]
		public void FormManager_OwnedFormsAndMdiChildren()
		{
			Form parent = new Form();
			parent.IsMdiContainer = true;
			parent.Show();
			object tag = new object();
			Form[] children = new Form[3];
			for (int i = 0; i < 3; i++)
			{
				children[i] = new Form();
				children[i].Name = i < 2 ? "Child" : "Other";
				children[i].MdiParent = parent;
				children[i].Show();
			}
			// Only the second "Child" carries the tag, so the lookup must match both name and tag;
			// the "Other" form has no tag and gives null.
			children[1].Tag = tag;
			Assert.Equal(2, AstFormManager.GetMdiChildrenCount(parent, "Child"));
			Assert.Same(children[1], AstFormManager.GetMdiChild(parent, "Child", tag));
			Assert.Null(AstFormManager.GetMdiChild(parent, "Other", tag));

			Form owned = new Form();
			owned.Name = "Owned";
			// owned is never shown; it is found through the owner relation, and MDI children do
			// not count as owned forms.
			owned.Owner = parent;
			Assert.Same(owned, AstFormManager.GetOwnedForm(parent, "Owned"));
			Assert.Null(AstFormManager.GetOwnedForm(parent, "Child"));

			// ActivateAndSetState brings a minimized form back to Normal.
			children[2].WindowState = FormWindowState.Minimized;
			AstFormManager.ActivateAndSetState(children[2]);
			Assert.Equal(FormWindowState.Normal, children[2].WindowState);

			AstFormManager.CloseAllMdiChildren(parent);
			Assert.Empty(parent.MdiChildren);
			Assert.Equal(0, AstFormManager.GetMdiChildrenCount(parent, "Child"));
			parent.Close();
		}

		[Fact]
		public void FileDialogManager_OpensEachDialogWithItsFilter()
		{
			ArrayList seen = new ArrayList();
			// A WinForms timer ticks on the UI thread, and the modal dialog keeps pumping
			// messages, so the handler can find the open dialog and cancel it.
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms)
				{
					if (f.Text == "開く" || f.Text == "保存")
					{
						seen.Add(f.Text);
						// seen takes the title and then the combo items for each dialog, so
						// indexes 0–1 belong to the open dialog and 2–3 to the save dialog.
						seen.Add(ItemsOf(f));
						f.DialogResult = DialogResult.Cancel;
						return;
					}
				}
			};
			timer.Start();
			// A cancelled dialog returns an empty string.
			Assert.Equal("", AstFileDialogManager.GetOpenFileName("開く", AstFileDialogManager.DialogFilterContents.CsvFile, dir));
			Assert.Equal("", AstFileDialogManager.GetSaveFileName("保存", AstFileDialogManager.DialogFilterContents.ZipFile, ""));
			timer.Stop();
			Assert.Equal("開く", seen[0]);
			Assert.Contains("CSVファイル(*.csv)", (string)seen[1]);
			Assert.Equal("保存", seen[2]);
			Assert.Contains("Zipファイル(*.zip)", (string)seen[3]);
		}

		/// <summary>The texts of every combo box item in the form, one string.</summary>
		private static string ItemsOf(Control control)
		{
			StringBuilder sb = new StringBuilder();
			ComboBox combo = control as ComboBox;
			if (combo != null)
			{
				foreach (object item in combo.Items) sb.Append(item).Append('|');
			}
			foreach (Control child in control.Controls) sb.Append(ItemsOf(child));
			return sb.ToString();
		}

		[Fact]
		public void Shell_GetIconOfAFile()
		{
			string path = Path.Combine(dir, "a.txt");
			File.WriteAllText(path, "a");
			Icon icon = new AstShell().GetIcon(path);
			// The file's small 16x16 icon is expected, and a path with no file gives null.
			Assert.Equal(new Size(16, 16), icon.Size);
			Assert.Null(new AstShell().GetIcon(Path.Combine(dir, "missing.txt")));
		}

		[Fact]
		public void SysLog_WritesDatedFilesInShiftJis()
		{
			Encoding sjis = Encoding.GetEncoding("Shift_JIS");
			string day = DateTime.Now.ToString("yyyy-MM-dd");

			// Lines have the form "hh:mm:ss : message", with {0} filled from the arguments; Stop
			// is called before the file is read.
			LOG.Init(true, dir, 100);
			LOG.syslog("開始 {0}", 1);
			LOG.syslog("終了");
			LOG.Stop();
			string plain = Path.Combine(dir, day + ".log");
			string[] lines = File.ReadAllLines(plain, sjis);
			Assert.Equal(2, lines.Length);
			Assert.Matches(@"^\d\d:\d\d:\d\d : 開始 1$", lines[0]);
			Assert.EndsWith(" : 終了", lines[1]);
			// The byte count matches Shift_JIS text with a newline after each line and nothing
			// else in the file.
			Assert.Equal(sjis.GetBytes(lines[0] + Environment.NewLine + lines[1] + Environment.NewLine).Length, new FileInfo(plain).Length);

			// With a prefix, output goes to "app-<date>.log" and the plain file keeps its two
			// lines.
			LOG.Init(true, dir, 100, "app");
			LOG.syslog("追記");
			LOG.Stop();
			Assert.Single(File.ReadAllLines(Path.Combine(dir, "app-" + day + ".log"), sjis));
			Assert.Equal(2, File.ReadAllLines(plain, sjis).Length);

			// Logging off: nothing is queued or written.
			LOG.Init(false, dir, 100, "off");
			LOG.syslog("無視");
			LOG.Stop();
			Assert.False(File.Exists(Path.Combine(dir, "off-" + day + ".log")));
		}

		[Fact]
		public void RemoteServer_WritesThroughAProxyReachTheSharedInstance()
		{
			Hashtable props = new Hashtable();
			props["name"] = "tcp-" + Guid.NewGuid().ToString("N");
			// Port 0 lets the system pick a free port, and machineName makes the published URL
			// start with 127.0.0.1.
			props["port"] = 0;
			props["bindTo"] = "127.0.0.1";
			props["machineName"] = "127.0.0.1";
			TcpChannel channel = new TcpChannel(props, null, null);
			ChannelServices.RegisterChannel(channel, false);
			try
			{
				RemoteTranceObject.Server server = new RemoteTranceObject.Server();
				// Marshal publishes this exact instance, so field writes made through the proxy
				// land on server, and writes to server are seen through the proxy.
				RemotingServices.Marshal(server, "Server");
				string url = channel.GetUrlsForUri("Server")[0];
				Assert.StartsWith("tcp://127.0.0.1:", url);

				RemoteTranceObject.Server proxy = (RemoteTranceObject.Server)Activator.GetObject(typeof(RemoteTranceObject.Server), url);
				Assert.True(RemotingServices.IsTransparentProxy(proxy));
				proxy.m_status = 2;
				proxy.m_stat_auto = true;
				proxy.m_adr_cnt = 7;
				Assert.Equal(2, server.m_status);
				Assert.True(server.m_stat_auto);
				Assert.Equal(7, server.m_adr_cnt);
				server.m_stat_begin = true;
				Assert.True(proxy.m_stat_begin);
				// Disconnecting the object and unregistering the channel in finally let later
				// tests register channels again.
				RemotingServices.Disconnect(server);
			}
			finally
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}
	}
}
