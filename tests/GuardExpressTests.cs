/*
 * xUnit tests of the GuardExpress settings code: IniFile against the profile-string rules,
 * InfoSystem defaults and save-then-load round trips, the NetConfig and SchConfig dialogs driven
 * through their controls, the main menu, and ListViewItemComparer. Each test instance makes a
 * fresh temporary folder and points the static Define.WORK_DIR at it, so System.INI starts
 * missing. Every InfoSystem built in a test then reads and writes there. Dialogs are driven by
 * finding controls by name and clicking buttons. Results are checked by building a new InfoSystem,
 * which reads the file again.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GuardExpress;
using SharpPcap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Each test gets its own work folder, so System.INI starts missing.</summary>
	public class GuardExpressTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder name.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "gx-" + Guid.NewGuid().ToString("N"));
		private string Ini { get { return Path.Combine(dir, "System.INI"); } }

		public GuardExpressTests()
		{
			Directory.CreateDirectory(dir);
			// WORK_DIR is static and shared by all tests, which is why the assembly turns off
			// parallel test runs.
			Define.WORK_DIR = dir;
		}

		public void Dispose()
		{
			// The recursive delete removes System.INI and anything else a test wrote.
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Searches all nested controls by name and takes the first hit; a missing name throws on
		/// the index and a wrong type throws on the cast.
		/// </summary>
		internal static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		private static void Click(Control form, string name)
		{
			// Button.PerformClick only raises Click when the button can be selected, so dialogs
			// are shown before their buttons are clicked.
			Find<Button>(form, name).PerformClick();
		}

		[Fact]
		public void Start_MainFormLoadsEverySectionAndItsMenuOpensBothDialogs()
		{
			// ASCII text reads the same under the Shift_JIS encoding IniFile uses. Address ranges
			// are written as flag, start and end separated by commas, and a port pair as two
			// comma-separated numbers.
			File.WriteAllText(Ini, "[START]\r\nSTART_MODE=0\r\nTEXT_VIEWER=notepad.exe\r\n[NETWORK]\r\nNIC_DEVICE=lo\r\nPRO_SMTP=1\r\n"
				+ "NET_ADR2=1,10.0.0.1,10.0.0.9\r\nOUT_COUNT=1\r\nOUT_ADR01=10.0.0.5\r\n[PORT]\r\nHTTP=8080,8081\r\n[SCHDULE]\r\nHOLIDAY_COUNT=1\r\n"
				+ "HOLIDAY01=2026/01/01\r\n[LOG_DIR]\r\nDELETE_DAY=3\r\n[USER]\r\nCOUNT=1\r\nUSR01=taro\r\n[MAILLOG]\r\nSEND_ADR=a@mail.test\r\n"
				+ "[WEBLOG]\r\nEXCL_COUNT=1\r\nEXCL01=example.test\r\n[SMTP]\r\nSERVER=127.0.0.1\r\n", Encoding.ASCII);

			MainForm main = new MainForm();
			InfoSystem sys = main.pSys;
			// START_MODE=0 reads as false, against the default of true checked in the defaults
			// test.
			Assert.False(sys.m_start.m_StartMode);
			Assert.Equal("notepad.exe", sys.m_start.m_TextViewer);
			Assert.Equal("lo", sys.m_network.m_NicDevice);
			Assert.True(sys.m_network.m_ProSMTP);
			Assert.True(sys.m_network.m_AdrFlg2);
			Assert.Equal("10.0.0.9", sys.m_network.m_AdrTo2);
			// List entries come from keys numbered with two digits, here OUT_ADR01, next to a
			// count key.
			Assert.Equal(new ArrayList { "10.0.0.5" }, sys.m_network.m_OutAdr);
			// The second number of the HTTP pair is the second HTTP port.
			Assert.Equal(8081, sys.m_port.m_Http2);
			Assert.Equal(new ArrayList { "2026/01/01" }, sys.m_schdule.m_HolidayList);
			Assert.Equal(3, sys.m_folder.m_DeleteDay);
			Assert.Equal(new ArrayList { "taro" }, sys.m_user.m_User);
			Assert.Equal("a@mail.test", sys.m_maillog.m_SendAdr);
			Assert.Equal(new ArrayList { "example.test" }, sys.m_weblog.m_ExclSite);
			Assert.Equal("127.0.0.1", sys.m_mailsend.m_Server);

			// Each menu item opens its dialog modally; the timer answers the dialog that is open.
			ArrayList seen = new ArrayList();
			// A WinForms timer ticks on the UI thread through the message loop, and the modal loop
			// of ShowDialog keeps pumping. The handler therefore runs while PerformClick below is
			// still blocked inside the dialog.
			Timer timer = new Timer();
			timer.Interval = 300;
			// Handles one open dialog per tick and clicks Register, which is expected to close it
			// so PerformClick returns. seen ends up holding NetConfig, its combo items, then
			// SchConfig.
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					if (f is NetConfig || f is SchConfig) {
						seen.Add(f);
						if (f is NetConfig) {
							seen.Add(Find<ComboBox>(f, "cbIpAdr").Items);
						}
						Click(f, "btnRegist");
						return;
					}
				}
			};
			// The main form is shown first so the dialogs open over a visible owner.
			main.Show();
			timer.Start();
			ToolStripMenuItem menu = (ToolStripMenuItem)main.MainMenuStrip.Items[0];
			// Index 0 is the network item and 1 the schedule item; each call returns only after
			// its dialog has closed.
			menu.DropDownItems[0].PerformClick();
			menu.DropDownItems[1].PerformClick();
			timer.Stop();

			Assert.IsType<NetConfig>(seen[0]);
			ArrayList names = new ArrayList();
			foreach (ICaptureDevice d in CaptureDeviceList.Instance) {
				names.Add(d.Name);
			}
			// The test needs at least one capture device on the machine, and the combo must list
			// the device names in the library's order.
			Assert.NotEmpty(names);
			Assert.Equal(names, new ArrayList((ComboBox.ObjectCollection)seen[1]));
			Assert.IsType<SchConfig>(seen[2]);
			// Register wrote both sections back as they were loaded.
			InfoSystem again = new InfoSystem();
			Assert.Equal("10.0.0.1", again.m_network.m_AdrFrom2);
			Assert.Equal(new ArrayList { "2026/01/01" }, again.m_schdule.m_HolidayList);

			// Index 2 is the separator, so 3 is Exit; closing a form shown modelessly disposes it.
			menu.DropDownItems[3].PerformClick();
			Assert.True(main.IsDisposed);
		}

		[Fact]
		public void InfoSystem_DefaultsWhenTheFileOrAKeyIsMissing()
		{
			// The folder is new, so no System.INI exists and every value is a default.
			InfoSystem sys = new InfoSystem();
			Assert.True(sys.m_start.m_StartMode);
			Assert.Equal("", sys.m_network.m_NicDevice);
			Assert.False(sys.m_network.m_AdrFlg1);
			Assert.Equal("192.168.1.0", sys.m_network.m_AdrFrom1);
			Assert.Equal("192.168.4.255", sys.m_network.m_AdrTo4);
			Assert.Empty(sys.m_network.m_OutAdr);
			Assert.Equal(new int[] { 80, 81, 25, 587, 110, 21, 20 }, new int[] { sys.m_port.m_Http1, sys.m_port.m_Http2,
				sys.m_port.m_Smtp1, sys.m_port.m_Smtp2, sys.m_port.m_Pop3, sys.m_port.m_Ftp, sys.m_port.m_FtpData });
			Assert.Empty(sys.m_schdule.m_HolidayList);
			// Default folders are built from WORK_DIR with a backslash separator, so the expected
			// text uses the test folder too.
			Assert.Equal(dir + "\\CACHE", sys.m_folder.m_CacheDir);
			Assert.Equal(dir + "\\LOGROOT", sys.m_folder.m_LogDir);
			Assert.Equal(10, sys.m_folder.m_RemainSize);
			Assert.Equal(25, sys.m_mailsend.m_Port);

			// A key that is present wins, its missing neighbours keep their defaults, and a
			// blank numeric value reads as 0, not as the default.
			File.WriteAllText(Ini, "[port]\r\npop3=1110\r\nftp=\r\n[NETWORK]\r\nNET_ADR1=,1.1.1.1,1.1.1.2\r\n");
			sys = new InfoSystem();
			Assert.Equal(1110, sys.m_port.m_Pop3);
			Assert.Equal(0, sys.m_port.m_Ftp);
			Assert.Equal(20, sys.m_port.m_FtpData);
			Assert.Equal(80, sys.m_port.m_Http1);
			Assert.True(sys.m_network.m_AdrFlg1);
		}

		[Fact]
		public void NetConfig_RegisterSavesWhatTheControlsHold()
		{
			MainForm main = new MainForm();
			// The dialog gets a fixed device list instead of the capture library's, and
			// SelectedItem must be one of those names.
			NetConfig dlg = new NetConfig(main, new string[] { "eth0", "lo" });
			dlg.Show();
			Find<ComboBox>(dlg, "cbIpAdr").SelectedItem = "lo";
			Find<CheckBox>(dlg, "chkHTTP").Checked = true;
			Find<CheckBox>(dlg, "chkFTP").Checked = true;
			// The range 3 boxes stay disabled until its use box is checked.
			Assert.False(Find<Control>(dlg, "ipFrom3").Enabled);
			Find<CheckBox>(dlg, "chkUse3").Checked = true;
			Assert.True(Find<Control>(dlg, "ipFrom3").Enabled && Find<Control>(dlg, "ipTo3").Enabled);
			Find<Control>(dlg, "ipFrom3").Text = "172.16.0.1";
			Find<Control>(dlg, "ipTo3").Text = "172.16.0.200";
			Find<CheckBox>(dlg, "chkOutOwnPc").Checked = true;

			ListBox list = Find<ListBox>(dlg, "listOutAddr");
			Control addr = Find<Control>(dlg, "ipAddr");
			// Both buttons must ignore a missing selection or an empty address, without throwing
			// or adding a blank entry.
			Click(dlg, "btnDelAddr");                // nothing selected: ignored
			addr.Text = "";
			Click(dlg, "btnAddAddr");                // empty box: ignored
			Assert.Equal(0, list.Items.Count);
			foreach (string a in new string[] { "10.1.1.1", "10.2.2.2", "10.3.3.3" }) {
				addr.Text = a;
				Click(dlg, "btnAddAddr");
			}
			// Selecting a row copies its address into the entry box; deleting then clears the box,
			// whose text of four empty parts reads as three dots.
			list.SelectedIndex = 1;
			Assert.Equal("10.2.2.2", addr.Text);     // selecting copies the address into the box
			Click(dlg, "btnDelAddr");
			Assert.Equal("...", addr.Text);
			Click(dlg, "btnRegist");
			dlg.Close();

			InfoSystem sys = new InfoSystem();
			Assert.Equal("lo", sys.m_network.m_NicDevice);
			Assert.True(sys.m_network.m_ProHTTP && sys.m_network.m_ProFTP);
			Assert.False(sys.m_network.m_ProPOP3 || sys.m_network.m_ProSMTP);
			Assert.True(sys.m_network.m_AdrFlg3);
			Assert.False(sys.m_network.m_AdrFlg1);
			Assert.Equal("172.16.0.1", sys.m_network.m_AdrFrom3);
			Assert.Equal("172.16.0.200", sys.m_network.m_AdrTo3);
			// Range 1 was left unchecked and untouched, so its start address keeps the default.
			Assert.Equal("192.168.1.0", sys.m_network.m_AdrFrom1);
			Assert.True(sys.m_network.m_OutOwnPc);
			// Two of the three added addresses remain, in insertion order, without the deleted
			// middle one.
			Assert.Equal(2, sys.m_network.m_OutCount);
			Assert.Equal(new ArrayList { "10.1.1.1", "10.3.3.3" }, sys.m_network.m_OutAdr);

			// The dialog shows what was saved, and Cancel leaves the file as it was.
			string before = File.ReadAllText(Ini);
			dlg = new NetConfig(main, new string[] { "eth0", "lo" });
			dlg.Show();
			// A second dialog loads the saved values back into its controls.
			Assert.Equal("lo", Find<ComboBox>(dlg, "cbIpAdr").SelectedItem);
			Assert.Equal(2, Find<ListBox>(dlg, "listOutAddr").Items.Count);
			Assert.Equal("172.16.0.200", Find<Control>(dlg, "ipTo3").Text);
			Find<CheckBox>(dlg, "chkHTTP").Checked = false;
			Click(dlg, "btnCancel");
			dlg.Close();
			Assert.Equal(before, File.ReadAllText(Ini));
		}

		[Fact]
		public void SchConfig_RegisterSavesFlagsTimesAndHolidays()
		{
			MainForm main = new MainForm();
			SchConfig dlg = new SchConfig(main);
			dlg.Show();
			// Checking a day enables its time boxes; Saturday stays unchecked, so its boxes stay
			// disabled.
			Find<CheckBox>(dlg, "chkWeekday").Checked = true;
			Find<CheckBox>(dlg, "chkSunday").Checked = true;
			Assert.True(Find<Control>(dlg, "txSundayTo").Enabled);
			Assert.False(Find<Control>(dlg, "txSaturdayTo").Enabled);
			// Times are typed as four digits and expected to be saved with a colon between hours
			// and minutes.
			Find<Control>(dlg, "txWeekdayFrom").Text = "0830";
			Find<Control>(dlg, "txWeekdayTo").Text = "1715";
			Find<Control>(dlg, "txSundayFrom").Text = "1000";

			MonthCalendar cal = Find<MonthCalendar>(dlg, "monthCalendar1");
			ListBox list = Find<ListBox>(dlg, "listHoliday");
			// Deleting with no row selected must do nothing.
			Click(dlg, "btnDelHoliday");             // nothing selected: ignored
			DateTime[] days = { new DateTime(2026, 5, 3), new DateTime(2026, 5, 4), new DateTime(2026, 5, 5) };
			foreach (DateTime d in days) {
				// SetDate moves the calendar selection to that day, which the register-holiday
				// button adds to the list.
				cal.SetDate(d);
				Click(dlg, "btnRegHoliday");
			}
			// Removing the middle day leaves the first and third, saved in yyyy/MM/dd form
			// together with a count of 2.
			list.SelectedIndex = 1;
			Click(dlg, "btnDelHoliday");
			Click(dlg, "btnRegist");
			dlg.Close();

			InfoSystem sys = new InfoSystem();
			Assert.True(sys.m_schdule.m_WeekdayFlg && sys.m_schdule.m_SundayFlg);
			Assert.False(sys.m_schdule.m_SaturdayFlg || sys.m_schdule.m_HolidayFlg);
			Assert.Equal("08:30", sys.m_schdule.m_WeekdayFrom);
			Assert.Equal("17:15", sys.m_schdule.m_WeekdayTo);
			Assert.Equal("10:00", sys.m_schdule.m_SundayFrom);
			Assert.Equal(2, sys.m_schdule.m_HolidayCount);
			Assert.Equal(new ArrayList { days[0].ToString("yyyy/MM/dd"), days[2].ToString("yyyy/MM/dd") }, sys.m_schdule.m_HolidayList);

			// A new dialog shows the saved holidays and times.
			dlg = new SchConfig(main);
			dlg.Show();
			Assert.Equal(2, Find<ListBox>(dlg, "listHoliday").Items.Count);
			Assert.Equal("17:15", Find<Control>(dlg, "txWeekdayTo").Text);
			dlg.Close();
		}

		[Fact]
		public void InfoSystem_EachSaveIsReadBackByItsLoad()
		{
			InfoSystem sys = new InfoSystem();
			// Every value differs from its default, so a load that ignored a key would fail the
			// comparison.
			sys.m_start.m_StartMode = false;
			sys.m_start.m_TextViewer = "C:\\Tools\\テキスト.exe";
			sys.m_start.m_MailViewer = "mail.exe";
			sys.m_port.m_Http1 = 8080; sys.m_port.m_Http2 = 8081; sys.m_port.m_Smtp1 = 2525; sys.m_port.m_Smtp2 = 465;
			sys.m_port.m_Pop3 = 995; sys.m_port.m_Ftp = 2121; sys.m_port.m_FtpData = 2020;
			sys.m_folder.m_CacheDir = "D:\\cache"; sys.m_folder.m_LogDir = "D:\\log";
			// The empty second scan folder checks that blank strings survive the round trip.
			sys.m_folder.m_ScanFlg1 = true; sys.m_folder.m_ScanDir1 = "D:\\scan"; sys.m_folder.m_ScanDir2 = "";
			sys.m_folder.m_DeleteDay = 30; sys.m_folder.m_RemainSize = 5;
			// The lists are filled directly and each count field is set to match its list.
			sys.m_user.m_User.AddRange(new string[] { "taro", "hanako" }); sys.m_user.m_Count = 2;
			sys.m_maillog.m_SendAdr = "admin@mail.test";
			sys.m_maillog.m_KeyWord.AddRange(new string[] { "極秘", "confidential" }); sys.m_maillog.m_KeywdCnt = 2;
			sys.m_maillog.m_File.Add("*.xls"); sys.m_maillog.m_FileCnt = 1;
			sys.m_weblog.m_ExclSite.Add("intra.test"); sys.m_weblog.m_ExclCnt = 1;
			sys.m_mailsend.m_Server = "smtp.mail.test"; sys.m_mailsend.m_From = "gx@mail.test"; sys.m_mailsend.m_Port = 587;
			sys.m_mailsend.m_Auth = true; sys.m_mailsend.m_User = "gx"; sys.m_mailsend.m_Pass = "secret";
			// Each section is saved by its own method, and a new InfoSystem then reads them all
			// back.
			sys.SaveStart(); sys.SavePort(); sys.SaveLogFolder(); sys.SaveUser(); sys.SaveMailLog(); sys.SaveWebLog(); sys.SaveMailSend();

			InfoSystem back = new InfoSystem();
			Assert.Equal(sys.m_start, back.m_start);
			Assert.Equal(sys.m_port, back.m_port);
			Assert.Equal(sys.m_folder, back.m_folder);
			Assert.Equal(sys.m_user.m_User, back.m_user.m_User);
			Assert.Equal(sys.m_maillog.m_SendAdr, back.m_maillog.m_SendAdr);
			Assert.Equal(sys.m_maillog.m_KeyWord, back.m_maillog.m_KeyWord);
			Assert.Equal(sys.m_maillog.m_File, back.m_maillog.m_File);
			Assert.Equal(sys.m_weblog.m_ExclSite, back.m_weblog.m_ExclSite);
			Assert.Equal(sys.m_mailsend, back.m_mailsend);
		}

		[Fact]
		public void IniFile_FollowsTheWin32Rules()
		{
			// The builder and nSize both allow 16, so short values come back whole.
			StringBuilder sb = new StringBuilder(16);
			// A missing file gives the defaults.
			Assert.Equal(3u, IniFile.GetPrivateProfileString("S", "K", "def", sb, 16, Ini));
			Assert.Equal("def", sb.ToString());
			Assert.Equal(7u, IniFile.GetPrivateProfileInt("S", "K", 7, Ini));

			// Writing creates the file and the section; names compare without case.
			Assert.True(IniFile.WritePrivateProfileString("Sec", "Key", "value", Ini));
			IniFile.WritePrivateProfileString("sec", "NUM", "42abc", Ini);
			IniFile.WritePrivateProfileString("sec", "WORD", "abc", Ini);
			IniFile.WritePrivateProfileString("Other", "KEY", "x", Ini);
			// Replaces the Key line in place rather than adding a second key, so the read gives
			// the 7-character new value.
			IniFile.WritePrivateProfileString("SEC", "key", "changed", Ini);
			Assert.Equal(7u, IniFile.GetPrivateProfileString("SEC", "KEY", "", sb, 16, Ini));
			Assert.Equal("changed", sb.ToString());
			// "42abc" yields its leading digits, "abc" yields 0, and only a missing key yields the
			// default 7.
			Assert.Equal(42u, IniFile.GetPrivateProfileInt("Sec", "num", 7, Ini));
			Assert.Equal(0u, IniFile.GetPrivateProfileInt("Sec", "word", 7, Ini));
			Assert.Equal(7u, IniFile.GetPrivateProfileInt("Sec", "none", 7, Ini));

			// At most size-1 characters are copied.
			Assert.Equal(3u, IniFile.GetPrivateProfileString("Sec", "Key", "", sb, 4, Ini));
			Assert.Equal("cha", sb.ToString());

			// A null value deletes the key, a null key the whole section.
			IniFile.WritePrivateProfileString("Sec", "Key", null, Ini);
			IniFile.GetPrivateProfileString("Sec", "Key", "gone", sb, 16, Ini);
			Assert.Equal("gone", sb.ToString());
			Assert.Equal(42u, IniFile.GetPrivateProfileInt("Sec", "NUM", 7, Ini));
			// A null key removes the Sec heading and every line up to the Other heading that
			// follows it, so NUM is gone and Other still reads x.
			IniFile.WritePrivateProfileString("Sec", null, null, Ini);
			Assert.Equal(7u, IniFile.GetPrivateProfileInt("Sec", "NUM", 7, Ini));
			IniFile.GetPrivateProfileString("Other", "Key", "", sb, 16, Ini);
			Assert.Equal("x", sb.ToString());
		}

		[Fact]
		public void ListViewItemComparer_SortsByTheChosenColumn()
		{
			Form form = new Form();
			ListView view = new ListView();
			form.Controls.Add(view);
			form.Show();
			view.Items.Add(new ListViewItem(new string[] { "b", "3" }));
			view.Items.Add(new ListViewItem(new string[] { "c", "1" }));
			view.Items.Add(new ListViewItem(new string[] { "a", "2" }));
			// Sorting on column 1 orders by the second texts 1, 2, 3, which puts the rows in the
			// order c, a, b.
			view.ListViewItemSorter = new ListViewItemComparer(1);
			view.Sort();
			Assert.Equal(new string[] { "c", "a", "b" }, new string[] { view.Items[0].Text, view.Items[1].Text, view.Items[2].Text });
			// The parameterless comparer sorts by the first column, putting a first.
			view.ListViewItemSorter = new ListViewItemComparer();
			view.Sort();
			Assert.Equal("a", view.Items[0].Text);
			form.Close();
		}
	}
}
