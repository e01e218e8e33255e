namespace Alleza.Mail
{
	/// <summary>
	/// AstEncodingName_L
	///  ・AstMail 내에서 사용하는 Encoding 명
	/// </summary>
	public class AstEncodingName_L
	{
		/// <summary>
		/// Every value here is lowercase; keep new entries lowercase to match the set.
		/// </summary>
		public const string us_ascii = "us-ascii";
		public const string iso_8859_1 = "iso-8859-1";
		public const string iso_2022_jp = "iso-2022-jp";
		public const string shift_jis = "shift-jis";
	}
}
