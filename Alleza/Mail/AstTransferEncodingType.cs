namespace Alleza.Mail
{
	/// <summary>
	/// AstTransferEncodingType
	///  ・AstMail 내에서 사용하는 Content-Transfer-Encoding 의 종류
	/// </summary>
	public enum AstTransferEncodingType
	{
		_7bit,
		_8bit,
		binary,
		quoted_printable,
		base64
	}
}
