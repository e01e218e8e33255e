using System;
using System.Windows.Forms;

namespace GuardExpress
{
	/// <summary>
	/// 定数定義
	/// </summary>
	public class Define
	{
		/// <summary>作業フォルダ（System.INI の置き場所）。起動したフォルダです。</summary>
		public static string WORK_DIR = Application.StartupPath;
	}
}
