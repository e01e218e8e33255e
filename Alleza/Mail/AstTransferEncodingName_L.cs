namespace Alleza.Mail
{
	/// <summary>
	/// AstTransferEncodingName_L
	///  ・AstMail 내에서 사용하는 Encoding 명, lowercase
	/// </summary>
	public class AstTransferEncodingName_L
	{
		/// <summary>
		/// Leading underscore because a C# identifier cannot begin with a digit.
		/// </summary>
		public const string _7bit = "7bit";
		public const string _8bit = "8bit";
		public const string binary = "binary";
		public const string quoted_printable = "quoted-printable";
		public const string base64 = "base64";
	}
}
