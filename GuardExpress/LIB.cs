using System;

namespace GuardExpress
{
	/// <summary>
	/// 共通関数
	/// </summary>
	public class LIB
	{
		/// <summary>
		/// 文字列を数値に変換する。数値でない場合は 0 を返す。
		/// </summary>
		public static int ToInt(string str)
		{
			int ret;
			if( !int.TryParse(str, out ret) ) {
				ret = 0;
			}
			return ret;
		}
	}
}
