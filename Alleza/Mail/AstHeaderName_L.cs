/*
 * Repeats the seventeen header field names of AstHeaderName in lowercase, for comparing against
 * header names that have already been lowercased.
 */
namespace Alleza.Mail
{
	/// <summary>
	/// AstHeaderName_L
	///  ・AstMail 내에서 사용하는 헤더 필드 명
	/// </summary>
	public class AstHeaderName_L
	{
		/// <summary>
		/// Each member name copies its value with every hyphen written as an underscore; e.g.
		/// reply_to holds "reply-to".
		/// </summary>
		public const string from = "from";
		public const string sender = "sender";
		public const string reply_to = "reply-to";
		public const string to = "to";
		public const string cc = "cc";
		public const string bcc = "bcc";
		public const string subject = "subject";
		public const string date = "date";
		public const string message_id = "message-id";
		public const string in_reply_to = "in-reply-to";
		public const string references = "references";
		public const string return_path = "return-path";
		public const string received = "received";
		public const string mime_version = "mime-version";
		public const string content_type = "content-type";
		public const string content_transfer_encoding = "content-transfer-encoding";
		public const string content_disposition = "content-disposition";
	}
}
