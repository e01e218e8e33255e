namespace Alleza.Mail
{
	/// <summary>
	/// AstParameterName
	///  ・AstMail 내에서 사용하는 파라메터명
	/// </summary>
	public class AstParameterName
	{
		/// <summary>
		/// Parameters carried inside Content-Type and Content-Disposition header values.
		/// </summary>
		public const string charset = "charset";
		public const string boundary = "boundary";
		public const string filename = "filename";
		public AstParameterName()
		{
		}
	}
}
