/*
 * Holds the header field names used by the mail code as string constants in their usual mixed-case
 * spelling, so callers refer to a field by constant instead of repeating the literal.
 */
using System;

namespace Alleza.Mail
{
	/// <summary>
	/// AstHeaderName
	///  ・AstMail 내에서 사용하는 헤더 필드 명
	/// </summary>
	public class AstHeaderName
	{
		public const string From = "From";
		public const string Sender = "Sender";
		public const string Reply_To = "Reply-To";
		public const string To = "To";
		public const string Cc = "Cc";
		public const string Bcc = "Bcc";
		public const string Subject = "Subject";
		public const string Date = "Date";
		public const string Message_Id = "Message-Id";
		public const string In_Reply_To = "In-Reply-To";
		public const string References = "References";
		public const string Return_Path = "Return-Path";
		public const string Received = "Received";
		public const string MIME_Version = "MIME-Version";
		/// <summary>
		/// Each value equals its counterpart in AstHeaderName_L except for letter case.
		/// </summary>
		public const string Content_Type = "Content-Type";
		public const string Content_Transfer_Encoding = "Content-Transfer-Encoding";
		public const string Content_Disposition = "Content-Disposition";
	}
}
