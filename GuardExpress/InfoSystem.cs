//
// インフォメーションシステム
//
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;

using System.Net.Sockets;

namespace GuardExpress 
{
	/// <summary>
	/// Holds the program's settings in memory, one struct per INI section, and moves them to and
	/// from one INI file. The constructor fills every group through the Load methods, and each Save
	/// method writes one group back. A Load and its Save share the section and key names, so
	/// renaming a key means changing both.
	/// </summary>
	public class InfoSystem
	{
		//  変数定義
		public struct myStart {
			/// <summary>
			/// Read from START_MODE: false only when the key holds 0, and true when the key is
			/// missing, because the default passed is 1.
			/// </summary>
			public bool m_StartMode;
			public string m_TextViewer;
			public string m_MailViewer;
		}
		/// <summary>
		/// The groups are structs held in public fields, so change them in place, as in
		/// m_start.m_StartMode = true. Copying one to a local and editing it leaves this object
		/// unchanged, although any ArrayList inside is still the same list.
		/// </summary>
		public myStart m_start;

		/// <summary>
		/// Fields 30 to 41 form four address slots. Each slot's flag, start and end are stored
		/// together as one NET_ADRn value.
		/// </summary>
		public struct myNetwork {
			public string m_NicDevice;
			public bool   m_ProHTTP;
			public bool   m_ProPOP3;
			public bool   m_ProSMTP;
			public bool   m_ProFTP;
			public bool   m_AdrFlg1;
			public bool   m_AdrFlg2;
			public bool   m_AdrFlg3;
			public bool   m_AdrFlg4;
			public string m_AdrFrom1;
			public string m_AdrFrom2;
			public string m_AdrFrom3;
			public string m_AdrFrom4;
			public string m_AdrTo1;
			public string m_AdrTo2;
			public string m_AdrTo3;
			public string m_AdrTo4;
			public bool   m_OutOwnPc;
			/// <summary>
			/// Count read from OUT_COUNT, which sets how many OUT_ADRnn keys are loaded. Save
			/// writes this number as OUT_COUNT but writes every entry in m_OutAdr, so callers must
			/// keep it equal to m_OutAdr.Count.
			/// </summary>
			public int    m_OutCount;
			public ArrayList m_OutAdr;
		}
		public myNetwork m_network;

		/// <summary>
		/// HTTP and SMTP each keep two ports in one comma-separated key. POP3, FTP and FTPD keep
		/// one port each.
		/// </summary>
		public struct myPort {
			public int m_Http1;
			public int m_Http2;
			public int m_Pop3;
			public int m_Smtp1;
			public int m_Smtp2;
			public int m_Ftp;
			public int m_FtpData;
		}
		public myPort m_port;

		public struct mySchdule {
			public bool   m_WeekdayFlg;
			public bool   m_SaturdayFlg;
			public bool   m_SundayFlg;
			public bool   m_HolidayFlg;
			public string m_WeekdayFrom;
			public string m_WeekdayTo;
			public string m_SaturdayFrom;
			public string m_SaturdayTo;
			public string m_SundayFrom;
			public string m_SundayTo;
			public string m_HolidayFrom;
			public string m_HolidayTo;
			/// <summary>
			/// Saved as HOLIDAY_COUNT, but it does not limit the load. LoadSchdule fills
			/// m_HolidayList from slots HOLIDAY01 to HOLIDAY50, so this number can differ from the
			/// list's length.
			/// </summary>
			public int    m_HolidayCount;
			public ArrayList m_HolidayList;
		};
		public mySchdule m_schdule;

		public struct myLogFolder {
			public string m_CacheDir;
			public string m_LogDir;
			public bool   m_ScanFlg1;
			public bool   m_ScanFlg2;
			public string m_ScanDir1;
			public string m_ScanDir2;
			public int    m_DeleteDay;
			public int    m_RemainSize;
		}
		public myLogFolder m_folder;

		public struct myUser {
			/// <summary>
			/// Number of USRnn keys LoadUser reads. SaveUser writes it as COUNT but writes the
			/// whole m_User list, so keep the two equal.
			/// </summary>
			public int m_Count;
			public ArrayList m_User;
		}
		public myUser m_user;

		public struct myMailLog {
			public string m_SendAdr;
			/// <summary>
			/// Same rule as the other counts: this controls how many KEYWDnn keys are read, and it
			/// must match m_KeyWord.Count when saving.
			/// </summary>
			public int m_KeywdCnt;
			public ArrayList m_KeyWord;
			/// <summary>
			/// Controls how many FILEnn keys are read, and must match m_File.Count when saving.
			/// </summary>
			public int m_FileCnt;
			public ArrayList m_File;
		}
		public myMailLog m_maillog;

		public struct myWebLog {
			/// <summary>
			/// Controls how many EXCLnn keys are read, and must match m_ExclSite.Count when saving.
			/// </summary>
			public int m_ExclCnt;
			public ArrayList m_ExclSite;
		}
		public myWebLog m_weblog;

		public struct myMailSend {
			public string m_Server;
			public string m_From;
			/// <summary>
			/// Defaults to 25 when the PORT key is missing from the SMTP section.
			/// </summary>
			public int m_Port;
			public bool m_Auth;
			public string m_User;
			public string m_Pass;
		}
		public myMailSend m_mailsend;

		/// <summary>
		/// Every load and save uses this one path, which is fixed from Define.WORK_DIR when the
		/// object is created.
		/// </summary>
		private string fname = Define.WORK_DIR + "\\System.INI";

		//
		// コンストラクタ
		//
		public InfoSystem()
		{
			// Creating a struct with new zeroes its fields, so strings stay null and lists stay
			// null until the lines below and the loads fill them.
			m_start = new myStart();
			m_network = new myNetwork();
			m_port = new myPort();
			m_schdule = new mySchdule();
			m_folder = new myLogFolder();
			m_user = new myUser();
			m_maillog = new myMailLog();
			m_weblog = new myWebLog();
			m_mailsend = new myMailSend();
			// The lists must exist before the Load calls, because those methods call Clear on them
			// first and would throw on a null list.
			m_network.m_OutAdr = new ArrayList();
			m_schdule.m_HolidayList = new ArrayList();
			m_user.m_User = new ArrayList();
			m_maillog.m_KeyWord = new ArrayList();
			m_maillog.m_File = new ArrayList();
			m_weblog.m_ExclSite = new ArrayList();

			// Each Load reads its own section into its own group, so the order of these calls does
			// not change the result.
			LoadStart();
			LoadNetwork();
			LoadPort();
			LoadSchdule();
			LoadLogFolder();
			LoadUser();
			LoadMailLog();
			LoadWebLog();
			LoadMailSend();
		}

        /// <summary>
        /// スタート情報を取得する。
        /// </summary>
		public void LoadStart()
		{
			// One 512-character buffer is reused for every string read in this method, and its
			// Capacity is passed as the size limit.
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;
			int ret;

			sec = "START";

			ret = (int)IniFile.GetPrivateProfileInt( sec, "START_MODE", 1, fname);
			// Any nonzero value, not only 1, turns start mode on.
			if( ret == 0 ) {
				m_start.m_StartMode = false;
			} else {
				m_start.m_StartMode = true;
			}

			IniFile.GetPrivateProfileString( sec, "TEXT_VIEWER", "", sbuf, (uint)sbuf.Capacity, fname);
			m_start.m_TextViewer = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "MAIL_VIEWER", "", sbuf, (uint)sbuf.Capacity, fname);
			m_start.m_MailViewer = sbuf.ToString();
		}

        /// <summary>
        /// ネットワーク情報を取得する。
        /// </summary>
		public void LoadNetwork()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;
			int ret;
			string[] rep;

			sec = "NETWORK";

			//NIC_DEVICE
			IniFile.GetPrivateProfileString( sec, "NIC_DEVICE", "", sbuf, (uint)sbuf.Capacity, fname);
			m_network.m_NicDevice = sbuf.ToString();

			//PRO_xxx
			ret = (int)IniFile.GetPrivateProfileInt( sec, "PRO_HTTP", 0, fname);
			m_network.m_ProHTTP = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "PRO_POP3", 0, fname);
			m_network.m_ProPOP3 = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "PRO_SMTP", 0, fname);
			m_network.m_ProSMTP = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "PRO_FTP", 0, fname);
			m_network.m_ProFTP = (ret == 0) ? false : true;

			//NET_ADRxx
			IniFile.GetPrivateProfileString( sec, "NET_ADR1", "0,192.168.1.0,192.168.1.255", sbuf, (uint)sbuf.Capacity, fname);
			rep = sbuf.ToString().Split(new char[]{','});
			// Only the exact text "0" means off; "1", "2" or " 0" all give true.
			m_network.m_AdrFlg1 = (rep[0] == "0") ? false : true;
			m_network.m_AdrFrom1 = rep[1];
			m_network.m_AdrTo1 = rep[2];

			IniFile.GetPrivateProfileString( sec, "NET_ADR2", "0,192.168.2.0,192.168.2.255", sbuf, (uint)sbuf.Capacity, fname);
			rep = sbuf.ToString().Split(new char[]{','});
			m_network.m_AdrFlg2 = (rep[0] == "0") ? false : true;
			m_network.m_AdrFrom2 = rep[1];
			m_network.m_AdrTo2 = rep[2];

			IniFile.GetPrivateProfileString( sec, "NET_ADR3", "0,192.168.3.0,192.168.3.255", sbuf, (uint)sbuf.Capacity, fname);
			rep = sbuf.ToString().Split(new char[]{','});
			m_network.m_AdrFlg3 = (rep[0] == "0") ? false : true;
			m_network.m_AdrFrom3 = rep[1];
			m_network.m_AdrTo3 = rep[2];

			IniFile.GetPrivateProfileString( sec, "NET_ADR4", "0,192.168.4.0,192.168.4.255", sbuf, (uint)sbuf.Capacity, fname);
			rep = sbuf.ToString().Split(new char[]{','});
			m_network.m_AdrFlg4 = (rep[0] == "0") ? false : true;
			m_network.m_AdrFrom4 = rep[1];
			m_network.m_AdrTo4 = rep[2];

			ret = (int)IniFile.GetPrivateProfileInt( sec, "OUT_OWNPC", 0, fname);
			m_network.m_OutOwnPc = (ret == 0) ? false : true;

			// A missing OUT_COUNT gives 0, which leaves m_OutAdr empty.
			m_network.m_OutCount = (int)IniFile.GetPrivateProfileInt( sec, "OUT_COUNT", 0, fname);
			m_network.m_OutAdr.Clear();
			for( int idx = 0; idx < m_network.m_OutCount; idx++ ) {
				// Keys are numbered from 1 with two digits: idx 0 reads OUT_ADR01 and idx 9 reads
				// OUT_ADR10. From 100 on, the format produces three digits, such as OUT_ADR100.
				int wki = idx + 1;
				IniFile.GetPrivateProfileString( sec, "OUT_ADR"+wki.ToString("00"), "", sbuf, (uint)sbuf.Capacity, fname);
				// A missing OUT_ADRnn key still adds an empty string, so the list length matches
				// the count that was read.
				m_network.m_OutAdr.Add(sbuf.ToString());
			}
		}

        /// <summary>
        /// ポート情報を取得する。
        /// </summary>
		public void LoadPort()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;
			string[] rep;

			sec = "PORT";

			IniFile.GetPrivateProfileString( sec, "HTTP", "80,81", sbuf, (uint)sbuf.Capacity, fname);
			// The default "80,81" gives m_Http1 80 and m_Http2 81. A stored value without a comma
			// throws on rep[1].
			rep = sbuf.ToString().Split(new char[]{','});
			m_port.m_Http1 = LIB.ToInt(rep[0]);
			m_port.m_Http2 = LIB.ToInt(rep[1]);

			IniFile.GetPrivateProfileString( sec, "SMTP", "25,587", sbuf, (uint)sbuf.Capacity, fname);
			// SMTP follows the same two-field rule: the default gives 25 and 587.
			rep = sbuf.ToString().Split(new char[]{','});
			m_port.m_Smtp1 = LIB.ToInt(rep[0]);
			m_port.m_Smtp2 = LIB.ToInt(rep[1]);

			m_port.m_Pop3 = (int)IniFile.GetPrivateProfileInt( sec, "POP3", 110, fname);
			m_port.m_Ftp = (int)IniFile.GetPrivateProfileInt( sec, "FTP", 21, fname);
			m_port.m_FtpData = (int)IniFile.GetPrivateProfileInt( sec, "FTPD", 20, fname);
		}

        /// <summary>
        /// スケジュール情報を取得する。
        /// </summary>
		public void LoadSchdule()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;
			int ret;

			sec = "SCHDULE";

			ret = (int)IniFile.GetPrivateProfileInt( sec, "WEEKDAY_FLG", 0, fname);
			m_schdule.m_WeekdayFlg = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "SATURDAY_FLG", 0, fname);
			m_schdule.m_SaturdayFlg = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "SUNDAY_FLG", 0, fname);
			m_schdule.m_SundayFlg = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "HOLIDAY_FLG", 0, fname);
			m_schdule.m_HolidayFlg = (ret == 0) ? false : true;

			IniFile.GetPrivateProfileString( sec, "WEEKDAY_FROM", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_WeekdayFrom = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "WEEKDAY_TO", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_WeekdayTo = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "SATURDAY_FROM", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_SaturdayFrom = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "SATURDAY_TO", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_SaturdayTo = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "SUNDAY_FROM", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_SundayFrom = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "SUNDAY_TO", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_SundayTo = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "HOLIDAY_FROM", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_HolidayFrom = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "HOLIDAY_TO", "", sbuf, (uint)sbuf.Capacity, fname);
			m_schdule.m_HolidayTo = sbuf.ToString();

			// Read for saving only; the loop below ignores it.
			m_schdule.m_HolidayCount = (int)IniFile.GetPrivateProfileInt( sec, "HOLIDAY_COUNT", 0, fname);
			m_schdule.m_HolidayList.Clear();
			// All 50 slots are always scanned, whatever HOLIDAY_COUNT says.
			for( int idx = 0; idx < 50; idx++ ) {
				int wki = idx + 1;
				uint wkl = 0;
				// wkl is the number of characters returned, so a missing or empty slot gives 0 and
				// is skipped. If only HOLIDAY01 and HOLIDAY03 exist, the list holds two entries,
				// and SaveSchdule later writes them back as HOLIDAY01 and HOLIDAY02.
				wkl = IniFile.GetPrivateProfileString( sec, "HOLIDAY"+wki.ToString("00"), "", sbuf, (uint)sbuf.Capacity, fname);
				if( wkl != 0 ) {
					m_schdule.m_HolidayList.Add(sbuf.ToString());
				}
			}
		}

        /// <summary>
        /// フォルダ情報を取得する。
        /// </summary>
		public void LoadLogFolder()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;
			int ret;

			sec = "LOG_DIR";

			// With no key present, the cache and log folders default to subfolders of
			// Define.WORK_DIR.
			IniFile.GetPrivateProfileString( sec, "CACHE_DIR", Define.WORK_DIR + "\\CACHE", sbuf, (uint)sbuf.Capacity, fname);
			m_folder.m_CacheDir = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "LOG_DIR", Define.WORK_DIR + "\\LOGROOT", sbuf, (uint)sbuf.Capacity, fname);
			m_folder.m_LogDir = sbuf.ToString();

			ret = (int)IniFile.GetPrivateProfileInt( sec, "SCAN_FLG1", 0, fname);
			m_folder.m_ScanFlg1 = (ret == 0) ? false : true;

			ret = (int)IniFile.GetPrivateProfileInt( sec, "SCAN_FLG2", 0, fname);
			m_folder.m_ScanFlg2 = (ret == 0) ? false : true;

			IniFile.GetPrivateProfileString( sec, "SCAN_DIR1", "", sbuf, (uint)sbuf.Capacity, fname);
			m_folder.m_ScanDir1 = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "SCAN_DIR2", "", sbuf, (uint)sbuf.Capacity, fname);
			m_folder.m_ScanDir2 = sbuf.ToString();

			// Both DELETE_DAY and REMAIN_SIZE fall back to 10 when their keys are missing.
			m_folder.m_DeleteDay = (int)IniFile.GetPrivateProfileInt( sec, "DELETE_DAY", 10, fname);
			m_folder.m_RemainSize = (int)IniFile.GetPrivateProfileInt( sec, "REMAIN_SIZE", 10, fname);
		}

        /// <summary>
        /// ユーザ情報を取得する。
        /// </summary>
		public void LoadUser()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;

			sec = "USER";

			// COUNT sets how many USRnn keys are read. Missing keys add empty strings, as in the
			// other numbered lists.
			m_user.m_Count = (int)IniFile.GetPrivateProfileInt( sec, "COUNT", 0, fname);
			m_user.m_User.Clear();
			for( int idx = 0; idx < m_user.m_Count; idx++ ) {
				int wki = idx + 1;
				IniFile.GetPrivateProfileString( sec, "USR"+wki.ToString("00"), "", sbuf, (uint)sbuf.Capacity, fname);
				m_user.m_User.Add(sbuf.ToString());
			}
		}

        /// <summary>
        /// メールログ情報を取得する。
        /// </summary>
		public void LoadMailLog()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;

			sec = "MAILLOG";

			IniFile.GetPrivateProfileString( sec, "SEND_ADR", "", sbuf, (uint)sbuf.Capacity, fname);
			m_maillog.m_SendAdr = sbuf.ToString();

			// The keyword list and the file list below are read separately, each with its own
			// count and key prefix.
			m_maillog.m_KeywdCnt = (int)IniFile.GetPrivateProfileInt( sec, "KEYWD_COUNT", 0, fname);
			m_maillog.m_KeyWord.Clear();
			for( int idx = 0; idx < m_maillog.m_KeywdCnt; idx++ ) {
				int wki = idx + 1;
				IniFile.GetPrivateProfileString( sec, "KEYWD"+wki.ToString("00"), "", sbuf, (uint)sbuf.Capacity, fname);
				m_maillog.m_KeyWord.Add(sbuf.ToString());
			}

			m_maillog.m_FileCnt = (int)IniFile.GetPrivateProfileInt( sec, "FILE_COUNT", 0, fname);
			m_maillog.m_File.Clear();
			for( int idx = 0; idx < m_maillog.m_FileCnt; idx++ ) {
				int wki = idx + 1;
				IniFile.GetPrivateProfileString( sec, "FILE"+wki.ToString("00"), "", sbuf, (uint)sbuf.Capacity, fname);
				m_maillog.m_File.Add(sbuf.ToString());
			}
		}

		/// <summary>
		/// Webログ情報を取得する。
		/// </summary>
		public void LoadWebLog()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;

			sec = "WEBLOG";

			// Read the same way as the other numbered lists: EXCL01 to EXCLnn, where nn is
			// EXCL_COUNT.
			m_weblog.m_ExclCnt = (int)IniFile.GetPrivateProfileInt( sec, "EXCL_COUNT", 0, fname);
			m_weblog.m_ExclSite.Clear();
			for( int idx = 0; idx < m_weblog.m_ExclCnt; idx++ ) {
				int wki = idx + 1;
				IniFile.GetPrivateProfileString( sec, "EXCL"+wki.ToString("00"), "", sbuf, (uint)sbuf.Capacity, fname);
				m_weblog.m_ExclSite.Add(sbuf.ToString());
			}
		}
		
		/// <summary>
		/// メール送信情報を取得する。
		/// </summary>
		public void LoadMailSend()
		{
			StringBuilder sbuf = new StringBuilder(0x200);
			string sec;
			int ret;

			sec = "SMTP";

			IniFile.GetPrivateProfileString( sec, "SERVER", "", sbuf, (uint)sbuf.Capacity, fname);
			m_mailsend.m_Server = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "FROM", "", sbuf, (uint)sbuf.Capacity, fname);
			m_mailsend.m_From = sbuf.ToString();

			m_mailsend.m_Port = (int)IniFile.GetPrivateProfileInt( sec, "PORT", 25, fname);

			// Any nonzero AUTH value turns authentication on.
			ret = (int)IniFile.GetPrivateProfileInt( sec, "AUTH", 0, fname);
			m_mailsend.m_Auth = (ret == 0) ? false : true;

			IniFile.GetPrivateProfileString( sec, "USER", "", sbuf, (uint)sbuf.Capacity, fname);
			m_mailsend.m_User = sbuf.ToString();

			IniFile.GetPrivateProfileString( sec, "PASS", "", sbuf, (uint)sbuf.Capacity, fname);
			m_mailsend.m_Pass = sbuf.ToString();
		}
		
        /// <summary>
        /// スタート情報を保存する。
        /// </summary>
		public void SaveStart()
		{
			string sec;
			string wk;

			sec = "START";

			// Booleans are written as "1" or "0", which matches the "any nonzero is true" test in
			// the loads.
			if( m_start.m_StartMode ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "START_MODE", wk, fname);

			IniFile.WritePrivateProfileString( sec, "TEXT_VIEWER", m_start.m_TextViewer, fname);
			IniFile.WritePrivateProfileString( sec, "MAIL_VIEWER", m_start.m_MailViewer, fname);
		}

        /// <summary>
        /// ネットワーク情報を保存する。
        /// </summary>
		public void SaveNetwork()
		{
			string sec;
			string wk;

			// The whole NETWORK section is cleared before it is rewritten, so OUT_ADRnn keys
			// beyond the new list length do not stay in the file.
			sec = "NETWORK";

			//Delete Section
			IniFile.WritePrivateProfileString( sec, null, null, fname);

			//NIC_DEVICE
			IniFile.WritePrivateProfileString( sec, "NIC_DEVICE", m_network.m_NicDevice, fname);

			//PRO_xxx
			if( m_network.m_ProHTTP ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "PRO_HTTP", wk, fname);

			if( m_network.m_ProPOP3 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "PRO_POP3", wk, fname);

			if( m_network.m_ProSMTP ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "PRO_SMTP", wk, fname);

			if( m_network.m_ProFTP ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "PRO_FTP", wk, fname);

			//NET_ADRxx
			if( m_network.m_AdrFlg1 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			wk = wk + "," + m_network.m_AdrFrom1;
			wk = wk + "," + m_network.m_AdrTo1;
			IniFile.WritePrivateProfileString( sec, "NET_ADR1", wk, fname);

			if( m_network.m_AdrFlg2 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			wk = wk + "," + m_network.m_AdrFrom2;
			wk = wk + "," + m_network.m_AdrTo2;
			IniFile.WritePrivateProfileString( sec, "NET_ADR2", wk, fname);

			if( m_network.m_AdrFlg3 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			wk = wk + "," + m_network.m_AdrFrom3;
			wk = wk + "," + m_network.m_AdrTo3;
			IniFile.WritePrivateProfileString( sec, "NET_ADR3", wk, fname);

			if( m_network.m_AdrFlg4 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			wk = wk + "," + m_network.m_AdrFrom4;
			wk = wk + "," + m_network.m_AdrTo4;
			IniFile.WritePrivateProfileString( sec, "NET_ADR4", wk, fname);

			if( m_network.m_OutOwnPc ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "OUT_OWNPC", wk, fname);

			//Count
			IniFile.WritePrivateProfileString( sec, "OUT_COUNT", m_network.m_OutCount.ToString(), fname);

			//OUT_ADRxx
			for( int idx = 0; idx < m_network.m_OutAdr.Count; idx++ ) {
				// Numbering starts at 1, matching LoadNetwork, so list index 0 is written as
				// OUT_ADR01.
				int wki = idx + 1;
				string wkstr = (string)m_network.m_OutAdr[idx];
				IniFile.WritePrivateProfileString( sec, "OUT_ADR"+wki.ToString("00"), wkstr, fname);
			}
		}

        /// <summary>
        /// ポート情報を保存する。
        /// </summary>
		public void SavePort()
		{
			string sec;
			string wk;

			sec = "PORT";

			//HTTP
			wk = m_port.m_Http1.ToString() + "," + m_port.m_Http2.ToString();
			// Written as "first,second", for example "80,81", which is the form LoadPort splits.
			IniFile.WritePrivateProfileString( sec, "HTTP", wk, fname);

			//SMTP
			wk = m_port.m_Smtp1.ToString() + "," + m_port.m_Smtp2.ToString();
			IniFile.WritePrivateProfileString( sec, "SMTP", wk, fname);

			//POP3
			IniFile.WritePrivateProfileString( sec, "POP3", m_port.m_Pop3.ToString(), fname);

			//FTP
			IniFile.WritePrivateProfileString( sec, "FTP", m_port.m_Ftp.ToString(), fname);

			//FTPD
			IniFile.WritePrivateProfileString( sec, "FTPD", m_port.m_FtpData.ToString(), fname);
		}

        /// <summary>
        /// スケジュール情報を保存する。
        /// </summary>
		public void SaveSchdule()
		{
			string sec;
			string wk;

			// Clearing this section matters for holidays. LoadSchdule scans all 50 slots, so
			// without the delete, old HOLIDAYnn entries beyond the new list length would be loaded
			// again.
			sec = "SCHDULE";

			//Delete Section
			IniFile.WritePrivateProfileString( sec, null, null, fname);

			//WEEKDAY_FLG
			if( m_schdule.m_WeekdayFlg ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "WEEKDAY_FLG", wk, fname);

			//SATURDAY_FLG
			if( m_schdule.m_SaturdayFlg ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "SATURDAY_FLG", wk, fname);

			//SUNDAY_FLG
			if( m_schdule.m_SundayFlg ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "SUNDAY_FLG", wk, fname);

			//HOLIDAY_FLG
			if( m_schdule.m_HolidayFlg ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "HOLIDAY_FLG", wk, fname);

			IniFile.WritePrivateProfileString( sec, "WEEKDAY_FROM", m_schdule.m_WeekdayFrom, fname);
			IniFile.WritePrivateProfileString( sec, "WEEKDAY_TO", m_schdule.m_WeekdayTo, fname);

			IniFile.WritePrivateProfileString( sec, "SATURDAY_FROM", m_schdule.m_SaturdayFrom, fname);
			IniFile.WritePrivateProfileString( sec, "SATURDAY_TO", m_schdule.m_SaturdayTo, fname);

			IniFile.WritePrivateProfileString( sec, "SUNDAY_FROM", m_schdule.m_SundayFrom, fname);
			IniFile.WritePrivateProfileString( sec, "SUNDAY_TO", m_schdule.m_SundayTo, fname);

			IniFile.WritePrivateProfileString( sec, "HOLIDAY_FROM", m_schdule.m_HolidayFrom, fname);
			IniFile.WritePrivateProfileString( sec, "HOLIDAY_TO", m_schdule.m_HolidayTo, fname);

			// The count is written from the field, and the loop below writes every list entry
			// starting at HOLIDAY01.
			IniFile.WritePrivateProfileString( sec, "HOLIDAY_COUNT", m_schdule.m_HolidayCount.ToString(), fname);

			for( int idx = 0; idx < m_schdule.m_HolidayList.Count; idx++ ) {
				int wki = idx + 1;
				string wkstr = (string)m_schdule.m_HolidayList[idx];
				IniFile.WritePrivateProfileString( sec, "HOLIDAY"+wki.ToString("00"), wkstr, fname);
			}
		}

        /// <summary>
        /// フォルダ情報を保存する。
        /// </summary>
		public void SaveLogFolder()
		{
			string sec;
			string wk;

			sec = "LOG_DIR";

			// LOG_DIR is not cleared first; each key is overwritten on its own.
			IniFile.WritePrivateProfileString( sec, "CACHE_DIR", m_folder.m_CacheDir, fname);
			IniFile.WritePrivateProfileString( sec, "LOG_DIR", m_folder.m_LogDir, fname);

			if( m_folder.m_ScanFlg1 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "SCAN_FLG1", wk, fname);

			if( m_folder.m_ScanFlg2 ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "SCAN_FLG2", wk, fname);

			IniFile.WritePrivateProfileString( sec, "SCAN_DIR1", m_folder.m_ScanDir1, fname);
			IniFile.WritePrivateProfileString( sec, "SCAN_DIR2", m_folder.m_ScanDir2, fname);

			IniFile.WritePrivateProfileString( sec, "DELETE_DAY", m_folder.m_DeleteDay.ToString(), fname);
			IniFile.WritePrivateProfileString( sec, "REMAIN_SIZE", m_folder.m_RemainSize.ToString(), fname);
		}

        /// <summary>
        /// ユーザ情報を保存する。
        /// </summary>
		public void SaveUser()
		{
			string sec;

			sec = "USER";

			// USER is not cleared, so USRnn keys beyond the new COUNT stay in the file. LoadUser
			// reads only COUNT keys, so those leftover keys are never read back.
			IniFile.WritePrivateProfileString( sec, "COUNT", m_user.m_Count.ToString(), fname);
			for( int idx = 0; idx < m_user.m_User.Count; idx++ ) {
				int wki = idx + 1;
				string wkstr = (string)m_user.m_User[idx];
				IniFile.WritePrivateProfileString( sec, "USR"+wki.ToString("00"), wkstr, fname);
			}
		}

        /// <summary>
        /// メールログ情報を保存する。
        /// </summary>
		public void SaveMailLog()
		{
			string sec;

			// Clearing removes old KEYWDnn and FILEnn entries before both lists are written again.
			sec = "MAILLOG";

			//Delete Section
			IniFile.WritePrivateProfileString( sec, null, null, fname);

			//SEND_ADR
			IniFile.WritePrivateProfileString( sec, "SEND_ADR", m_maillog.m_SendAdr, fname);

			//KEYWD_COUNT
			IniFile.WritePrivateProfileString( sec, "KEYWD_COUNT", m_maillog.m_KeywdCnt.ToString(), fname);

			//KEYWORD
			for( int idx = 0; idx < m_maillog.m_KeyWord.Count; idx++ ) {
				// Keywords are written as KEYWD01 upward, in list order.
				int wki = idx + 1;
				string wkstr = (string)m_maillog.m_KeyWord[idx];
				IniFile.WritePrivateProfileString( sec, "KEYWD"+wki.ToString("00"), wkstr, fname);
			}

			//FILE_COUNT
			IniFile.WritePrivateProfileString( sec, "FILE_COUNT", m_maillog.m_FileCnt.ToString(), fname);

			//FILE
			for( int idx = 0; idx < m_maillog.m_File.Count; idx++ ) {
				// Files are written as FILE01 upward, using the same numbering as the keywords.
				int wki = idx + 1;
				string wkstr = (string)m_maillog.m_File[idx];
				IniFile.WritePrivateProfileString( sec, "FILE"+wki.ToString("00"), wkstr, fname);
			}
		}
		
		/// <summary>
		/// Webログ情報を保存する。
		/// </summary>
		public void SaveWebLog()
		{
			string sec;

			// Clearing removes EXCLnn entries from a longer earlier list.
			sec = "WEBLOG";

			//Delete Section
			IniFile.WritePrivateProfileString( sec, null, null, fname);

			//EXCL_COUNT
			IniFile.WritePrivateProfileString( sec, "EXCL_COUNT", m_weblog.m_ExclCnt.ToString(), fname);

			//EXCL_SITE
			for( int idx = 0; idx < m_weblog.m_ExclSite.Count; idx++ ) {
				int wki = idx + 1;
				string wkstr = (string)m_weblog.m_ExclSite[idx];
				IniFile.WritePrivateProfileString( sec, "EXCL"+wki.ToString("00"), wkstr, fname);
			}
		}

		/// <summary>
		/// メール送信情報を保存する。
		/// </summary>
		public void SaveMailSend()
		{
			string sec;
			string wk;

			// SMTP is written key by key without clearing, and the keys match those read by
			// LoadMailSend.
			sec = "SMTP";

			//SERVER
			IniFile.WritePrivateProfileString( sec, "SERVER", m_mailsend.m_Server, fname);

			//FROM
			IniFile.WritePrivateProfileString( sec, "FROM", m_mailsend.m_From, fname);

			//PORT
			IniFile.WritePrivateProfileString( sec, "PORT", m_mailsend.m_Port.ToString(), fname);

			//AUTH
			if( m_mailsend.m_Auth ) {
				wk = "1";
			} else {
				wk = "0";
			}
			IniFile.WritePrivateProfileString( sec, "AUTH", wk, fname);

			//USER
			IniFile.WritePrivateProfileString( sec, "USER", m_mailsend.m_User, fname);

			//PASS
			IniFile.WritePrivateProfileString( sec, "PASS", m_mailsend.m_Pass, fname);

		}
	}
}
