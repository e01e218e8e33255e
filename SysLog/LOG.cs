/*
 * Collects timestamped log lines in a shared list and has a background thread append them to one
 * file per day. Init stores the settings and starts the writer thread, while syslog adds each
 * formatted line under a lock on the list. Every INTERVAL milliseconds the writer writes all
 * queued lines in order, then clears the list before releasing the lock.
 */
using System;
using System.Collections;
using System.Threading;
using System.IO;
using System.Text;

namespace SysLog
{

	/// <summary>
	/// ログ記録用
	/// </summary>
	public class LOG
	{
		/// <summary>ログ記録先ディレクトリ</summary>
		static private string LOG_DIR = null;

		/// <summary>記録有無</summary>
		private static Boolean LOG_FLG = false;

		/// <summary>待ち時間</summary>
		static private int INTERVAL = 0;

		/// <summary>
		/// When not null, this goes before the date in the file name; the three-argument Init
		/// leaves it unchanged.
		/// </summary>
		static private string PREFIX = null;

		/// <summary>ログメッセージ用配列</summary>
		static private ArrayList arr_log = new ArrayList();

		/// <summary>記録用スレッド</summary>
		static private Thread jobman = null;

		/// <summary>
		/// 初期処理
		/// </summary>
		static public void Init(bool log_flg, string log_path,int log_interval,string pfx)
		{
			PREFIX = pfx;
			Init(log_flg, log_path,log_interval);
		}

		/// <summary>
		/// 初期処理
		/// </summary>
		static public void Init(bool log_flg, string log_path,int log_interval)
		{
			//ログ記録ディレクトリ取得

			LOG_FLG = log_flg;
			LOG_DIR = log_path;
			INTERVAL = log_interval;

			//メインスレッドに影響がないように、ログ書き込み用のスレッドを生成して動かす
			//--ログログ書き込み用のスレッドを作る
			jobman = new Thread(new ThreadStart(write_log));
			//--バックグラウンドで動くようにして軽くしておく
			jobman.IsBackground = true;
			//--スレッド開始
			jobman.Start();
		}
		static public void Stop()
		{
			// Waiting one interval plus 250 ms lets the writer wake at least once more and flush
			// lines queued before Stop.
			Thread.Sleep(INTERVAL+250);
			jobman.Abort();
		}

		/// <summary>
		/// ログメッセージ収集用関数
		/// </summary>
		static public void syslog(string format,params object[] args)
		{
			//記録設定がOFFの場合は何もせずに帰る
			if (LOG_FLG == false)
			{
				// LOG_FLG stays false until Init turns it on, so earlier messages are dropped, not
				// queued.
				return;
			}
			//フォーマットを整える
			string msg = string.Format(format,args);

			//現在の時間を取得
			string date = System.DateTime.Now.ToString("HH:mm:ss");

			//現在時刻＋取得メッセージを合成して配列に保持
			lock (arr_log)
			{
				arr_log.Add(date + " : " + msg);
			}
		}


		/// <summary>
		/// ログ書き込み
		/// arr_logをファイルに書き込む
		/// </summary>
		static private void write_log()
		{
			//無限ループ
			while(true)
			{
				//INTERVAL分待つ
				Thread.Sleep(INTERVAL);

				//ログがない場合は何もせずに次の周期へ
				if(arr_log.Count == 0)
				{
					continue;
				}

				string year = null;
				string month = null;
				string day = null;
				string LOG_FILE = null;

				//年月日を取得
				year = System.DateTime.Now.Year.ToString();
				month = System.DateTime.Now.ToString("MM");
				day = System.DateTime.Now.ToString("dd");

				//ファイル名作成
				if(PREFIX != null)
				{
					// With prefix "app" the file is LOG_DIR\app-YYYY-MM-DD.log, so each day's
					// lines are appended to their own file.
					LOG_FILE = LOG_DIR + "\\" + PREFIX + "-" + year + "-" + month + "-" + day + ".log";
				}
				else
				{
					LOG_FILE = LOG_DIR + "\\" + year + "-" + month + "-" + day + ".log";
				}

				StreamWriter sw = null;
				try
				{
					//ログファイルをオープン
					sw = new StreamWriter(LOG_FILE,true,Encoding.GetEncoding("Shift_JIS"));

					//配列を１件ずつ取り出し、メッセージとしてログファイルに書き込む
					lock (arr_log)
					{
						for(int i=0;i<arr_log.Count;i++)
						{
							// syslog blocks on the lock while this loop runs, so no line can slip
							// in between writing and Clear.
							string msg = (string)arr_log[i];

							//ログファイルへの書き込み
							sw.WriteLine(msg);
						}
						//ログ情報は書き終わったのでクリア
						arr_log.Clear();
					}
					//ログファイルをクローズ
					sw.Close();
					sw.Dispose();
				}
				catch(System.Exception e)
				{
				    // A file whose write failed is closed too; an error while closing is ignored.
				    try { if (sw != null) sw.Dispose(); } catch { }
				    // If opening the file fails, the list is not cleared and those lines are
				    // retried next cycle; the loop resumes once the box is closed.
				    System.Windows.Forms.MessageBox.Show(e.Message,
					"警告",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Stop);

				}
			}
		}
	}
}
