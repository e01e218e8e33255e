/*
 * Builds a complete mail message as one string from two objects that the writer owns: a header
 * object with the standard address, subject, date and reference fields plus extra header lines,
 * and a body object with display text and optional MIME parts. Both objects are created in the
 * constructors with the same text encoding and transfer-encoding label, and the Header and Body
 * properties return those same instances, so callers fill them in place. GetMessage then reads
 * both objects. It writes the header lines, writes either a single text/plain body or a
 * multipart/mixed body, and joins the two parts with a blank line. Call order matters: the first
 * AddPartMessage call copies the current DisplayText into the first part, so DisplayText must be
 * set before any parts are added.
 */
#define DEBUG

using System;
using System.Text;
using System.IO;

using Alleza.Tool;

namespace Alleza.Mail
{
	/// <summary>
	/// Creating an email message.
	/// </summary>
	public class AstMailMessageWriter {

		private const string CRLF = "\r\n";
		
		private AstTransferEncodingType mTransferEncoding;
		/// <summary>
		/// The initializer runs before the constructor body, so a transfer-encoding value that
		/// matches no case in the switch keeps "7bit" as its header token.
		/// </summary>
		private string mstrTransferEncoding="7bit";
		
		/// <summary>
		/// These two objects are created once in each constructor and are never replaced, so
		/// changes made through Header and Body are what GetMessage reads.
		/// </summary>
		private AstHeader mclsHeader;
		private AstBody mclsBody;

		
		private System.Text.Encoding mEnc=System.Text.Encoding.ASCII;

		/// <summary>
		/// Initialization.
		/// </summary>
		/// <param name="enc">Encoding</param>
		/// <param name="transferEncoding">Transfer encoding of the body</param>
		public AstMailMessageWriter(System.Text.Encoding enc,AstTransferEncodingType transferEncoding) 
		{
			mEnc=enc;
			mTransferEncoding=transferEncoding;
			// This maps the enum value to the token written in Content-Transfer-Encoding. For
			// example, quoted_printable becomes "quoted-printable".
			switch(mTransferEncoding)
			{
				case AstTransferEncodingType._7bit:
					mstrTransferEncoding="7bit";
					break;
				case AstTransferEncodingType._8bit:
					mstrTransferEncoding="8bit";
					break;
				case AstTransferEncodingType.binary:
					mstrTransferEncoding="binary";
					break;
				case AstTransferEncodingType.quoted_printable:
					mstrTransferEncoding="quoted-printable";
					break;
				case AstTransferEncodingType.base64:
					mstrTransferEncoding="base64";
					break;
			}
			
			mclsHeader=new AstHeader();
			mclsBody=new AstBody(mEnc,mTransferEncoding);
				
		}

		/// <summary>
		/// Initialization. (Using US-ASCII / 7bit)
		/// </summary>
		public AstMailMessageWriter() 
		{
			mEnc=System.Text.Encoding.ASCII;
			mTransferEncoding=AstTransferEncodingType._7bit;          
			mstrTransferEncoding="7bit";

			mclsHeader=new AstHeader();
			mclsBody=new AstBody(mEnc,mTransferEncoding);
				
		}

		/// <summary>
		/// R/O; Mail message headers
		/// </summary>
		public AstHeader Header
		{
			get
			{
				return mclsHeader;
			}
		}

		/// <summary>
		/// R/O; Message body
		/// </summary>
		public AstBody Body
		{
			get
			{
				return mclsBody;
			}
		}

		/// <summary>
		/// Return an email message.
		/// </summary>
		/// <returns>Email message</returns>
		public string GetMessage()
		{
			StringBuilder sblHeader=new StringBuilder();
			StringBuilder sblBody=new StringBuilder();
			
			string strBoundary;
			string strConvHeader;

			// A new GUID is made on each call, so two calls on the same writer produce different
			// part separators.
			strBoundary=Guid.NewGuid().ToString();


			//--- Content headers ---
			if(mclsHeader.Date!="")
			{
				// Date, Message-Id, In-Reply-To and References are written exactly as stored. Only
				// the address fields and Subject go through encoding.
				sblHeader.Append("Date: "+mclsHeader.Date+CRLF);
			}
			if(mclsHeader.From!="")
			{
				// The address list is split on commas that are outside quotes. Any display name or
				// comment that is not ASCII becomes an encoded word, and the entries are joined
				// with ",\r\n " so each address after the first goes on a folded continuation
				// line.
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedAddressText(mclsHeader.From,mEnc);
				sblHeader.Append("From: "+strConvHeader+CRLF);
			}
			if(mclsHeader.Subject!="")
			{
				// ASCII-only text passes through unchanged. Anything else becomes a single
				// =?charset?B?base64?= word in the writer's encoding.
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedHeader(mclsHeader.Subject,mEnc);
				sblHeader.Append("Subject: "+strConvHeader+CRLF);
			}
			if(mclsHeader.Sender!="")
			{
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedAddressText(mclsHeader.Sender,mEnc);
				sblHeader.Append("Sender: "+strConvHeader+CRLF);
			}
			if(mclsHeader.To!="")
			{
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedAddressText(mclsHeader.To,mEnc);
				sblHeader.Append("To: "+strConvHeader+CRLF);
			}
			if(mclsHeader.Cc!="")
			{
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedAddressText(mclsHeader.Cc,mEnc);
				sblHeader.Append("Cc: "+strConvHeader+CRLF);
			}
			if(mclsHeader.Bcc!="")
			{
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedAddressText(mclsHeader.Bcc,mEnc);
				sblHeader.Append("Bcc: "+strConvHeader+CRLF);
			}
			if(mclsHeader.Reply_To!="")
			{
				strConvHeader=AstMailMessageAnalyzeTool.ConvertToEncodedAddressText(mclsHeader.Reply_To,mEnc);
				sblHeader.Append("Reply-To: "+strConvHeader+CRLF);
			}
			if(mclsHeader.Message_Id!="")
			{
				sblHeader.Append("Message-Id: "+mclsHeader.Message_Id+CRLF);
			}
			if(mclsHeader.In_Reply_To!="")
			{
				sblHeader.Append("In-Reply-To: "+mclsHeader.In_Reply_To+CRLF);
			}
			if(mclsHeader.References!="")
			{
				sblHeader.Append("References: "+mclsHeader.References+CRLF);
			}

			//--- Body headers ---
			sblHeader.Append("MIME-Version: 1.0\r\n");

			// A null PartMessages array selects the single-part layout; a non-null array, even an
			// empty one, selects multipart.
			if(mclsBody.PartMessages==null)
			{
				sblHeader.Append("Content-Type: text/plain; charset=\""+mEnc.WebName+"\"\r\n");
				sblHeader.Append("Content-Transfer-Encoding: "+this.mstrTransferEncoding+CRLF);
			}
			else
			{
				sblHeader.Append("Content-Type: multipart/mixed; boundary=\""+strBoundary+"\"\r\n");
			}
			// Extra headers are written after the MIME headers, in the order they were added, each
			// as the full line given to AddHeader.
			if(mclsHeader.AdditionalHeaders!=null)
			{

				for(int i=0;i<mclsHeader.AdditionalHeaders.Length;i++)
				{
					string strHeader=mclsHeader.AdditionalHeaders[i];

					sblHeader.Append(strHeader+CRLF);

					if(AstMailMessageAnalyzeTool.GetHeaderName(strHeader).ToLower()=="content-type")
					{
						string boundary;
						boundary=AstMailMessageAnalyzeTool.GetParameterValue(strHeader,"boundary");
						if(boundary!="")
						{
							strBoundary=boundary;
						}
					}
				}
			}



			//--- Create body ---
			if(mclsBody.PartMessages==null)
			{
				// DisplayText is appended as stored, already dot-stuffed by its setter. GetMessage
				// converts it no further.
				sblBody.Append(mclsBody.DisplayText);
			}
			else
			{
				// Each part is preceded by "--boundary" and followed by CRLF, and the list ends
				// with "--boundary--". For example, two parts give the preamble, two delimited
				// parts and one closing line.
				sblBody.Append("This is a multi-part message in MIME format.\r\n\r\n");

				for(int i=0;i<mclsBody.PartMessages.Length;i++)
				{
					sblBody.Append("--"+strBoundary+CRLF);
					sblBody.Append(mclsBody.PartMessages[i]+CRLF);
				}
				sblBody.Append("--"+strBoundary+"--\r\n");

			}


			// Every header line already ends in CRLF, so this extra CRLF creates the blank line
			// that separates the headers from the body.
			return sblHeader.ToString()+CRLF+sblBody.ToString();
		}



		/// <summary>
		/// Mail message headers
		/// </summary>
		public class AstHeader
		{
			/// <summary>
			/// This array stays null until the first unrecognized header is added, and GetMessage
			/// skips it while it is null.
			/// </summary>
			private string[] mstrAdditionalHeaderArray=null;

			/// <summary>
			/// An empty string means the field is unset, and GetMessage writes no line for it.
			/// </summary>
			private string mstrFrom="";
			private string mstrSender="";
			private string mstrReply_To="";
			private string mstrTo="";
			private string mstrCc="";
			private string mstrBcc="";
			private string mstrSubject="";
			private string mstrDate="";
			private string mstrMessage_Id="";
			private string mstrIn_Reply_To="";
			private string mstrReferences="";



			/// <summary>
			/// Initialization
			/// </summary>
			public AstHeader()
			{
			}

			/// <summary>
			/// Sender email account.
			/// </summary>
			public string From
			{
				get
				{
					return mstrFrom;
				}
				set
				{
					mstrFrom=value;
				}
			}

			/// <summary>
			/// Actual sender.
			/// </summary>
			public string Sender
			{
				get
				{
					return mstrSender;
				}
				set
				{
					mstrSender=value;
				}
			}			

			/// <summary>
			/// Response address.
			/// </summary>
			public string Reply_To
			{
				get
				{
					return mstrReply_To;
				}
				set
				{
					mstrReply_To=value;
				}
			}			

			/// <summary>
			/// Destination (to) email accounts.
			/// </summary>
			public string To
			{
				get
				{
					return mstrTo;
				}
				set
				{
					mstrTo=value;
				}
			}
			
			/// <summary>
			/// Cc email accounts.
			/// </summary>
			public string Cc
			{
				get
				{
					return mstrCc;
				}
				set
				{
					mstrCc=value;
				}
			}

			/// <summary>
			/// Bcc email accounts.
			/// </summary>
			public string Bcc
			{
				get
				{
					return mstrBcc;
				}
				set
				{
					mstrBcc=value;
				}
			}

			/// <summary>
			/// Subject.
			/// </summary>
			public string Subject
			{
				get
				{
					return mstrSubject;
				}
				set
				{
					mstrSubject=value;
				}
			}

			/// <summary>
			/// Message dispatch date.
			/// </summary>
			public string Date
			{
				get
				{
					return mstrDate;
				}
				set
				{
					mstrDate=value;
				}
			}
			
			/// <summary>
			/// Message ID.
			/// </summary>
			public string Message_Id
			{
				get
				{
					return mstrMessage_Id;
				}
				set
				{
					mstrMessage_Id=value;
				}
			}
			
			/// <summary>
			/// (Message ID of) the original mail message.
			/// </summary>
			public string In_Reply_To
			{
				get
				{
					return mstrIn_Reply_To;
				}
				set
				{
					mstrIn_Reply_To=value;
				}
			}

			/// <summary>
			/// (Message ID of) referred messages.
			/// </summary>
			public string References
			{
				get
				{
					return mstrReferences;
				}
				set
				{
					mstrReferences=value;
				}
			}		


			/// <summary>
			/// R/O; Extended header
			/// </summary>
			public string[] AdditionalHeaders
			{
				get
				{
					return mstrAdditionalHeaderArray;
				}
			}

			/// <summary>
			/// Set extended header
			/// </summary>
			/// <param name="header">Extended header</param>
			public void AddHeader(string header)
			{
				bool bool_Additional_Mode=false;


				string strName;
				string strValue;

				// GetHeaderValue trims the value and decodes any encoded words, so the fields hold
				// plain text and GetMessage re-encodes them on output. A header with no colon gets
				// an empty name and falls through to the default branch.
				strName=AstMailMessageAnalyzeTool.GetHeaderName(header);
				strValue=AstMailMessageAnalyzeTool.GetHeaderValue(header);



				// Names are compared case-insensitively. Adding a known header twice overwrites
				// the earlier value, so the last one wins.
				switch(strName.ToLower())
				{
					case "from":
						mstrFrom=strValue;
						break;
					case "sender":
						mstrSender=strValue;
						break;
					case "reply-to":
						mstrReply_To=strValue;
						break;
					case "to":
						mstrTo=strValue;
						break;
					case "cc":
						mstrCc=strValue;
						break;
					case "bcc":
						mstrBcc=strValue;
						break;
					case "subject":
						mstrSubject=strValue;
						break;
					case "date":
						mstrDate=strValue;
						break;
					case "message-id":
						mstrMessage_Id=strValue;
						break;
					case "in-reply-to":
						mstrIn_Reply_To=strValue;
						break;
					case "references":
						mstrReferences=strValue;
						break;
					// The MIME and content headers are dropped because GetMessage writes its own
					// from the body state.
					case "mime-version":
						break;
					case "content-type":
						break;
					case "content-transfer-encoding":
						break;
					case "content-disposition":
						break;
					// Any other header is kept whole, name and raw value together, without
					// decoding.
					default:
						bool_Additional_Mode=true;
						break;

				}

				if(bool_Additional_Mode)
				{
					if(mstrAdditionalHeaderArray==null)
					{
						mstrAdditionalHeaderArray=new string[1];
						mstrAdditionalHeaderArray[0]=header;
					}
					else
					{
						// The array grows by one slot on each addition, and the new header goes
						// into the last slot, keeping insertion order.
						mstrAdditionalHeaderArray=AstArray.ConvertArrayLength(mstrAdditionalHeaderArray,mstrAdditionalHeaderArray.Length+1);
						mstrAdditionalHeaderArray[mstrAdditionalHeaderArray.Length-1]=header;
					}

				}
			}

			/// <summary>
			/// Clear additional header.
			/// </summary>
			public void ClearAdditionalHeaders()
			{
				// After this, GetMessage writes no extra headers until AddHeader is called again.
				mstrAdditionalHeaderArray=null;
			}




		}


		/// <summary>
		/// Message body
		/// </summary>
		public class AstBody
		{
			/// <summary>
			/// When this array is non-null, its first element is normally the display-text part,
			/// built by the first AddPartMessage call.
			/// </summary>
			private string[] mstrPartMessageArray=null;

			private System.Text.Encoding mEnc=System.Text.Encoding.ASCII;
			private AstTransferEncodingType mTransferEncoding;
			private string mstrTransferEncoding="7bit";
		


			private string mstrDisplayText="";




			/// <summary>
			/// Initialization
			/// </summary>
			/// <param name="enc">Encoding</param>
			/// <param name="transferEncoding">Transfer encoding</param>
			public AstBody(System.Text.Encoding enc,AstTransferEncodingType transferEncoding) 
			{
				mEnc=enc;
				mTransferEncoding=transferEncoding;
				switch(mTransferEncoding)
				{
					case AstTransferEncodingType._7bit:
						mstrTransferEncoding="7bit";
						break;
					case AstTransferEncodingType._8bit:
						mstrTransferEncoding="8bit";
						break;
					case AstTransferEncodingType.binary:
						mstrTransferEncoding="binary";
						break;
					case AstTransferEncodingType.quoted_printable:
						mstrTransferEncoding="quoted-printable";
						break;
					case AstTransferEncodingType.base64:
						mstrTransferEncoding="base64";
						break;
				}
				
			}


			/// <summary>
			/// Initialization (Using US-ASCII / 7bit)
			/// </summary>
			public AstBody() 
			{
				mEnc=System.Text.Encoding.ASCII;
				mTransferEncoding=AstTransferEncodingType._7bit;          
				mstrTransferEncoding="7bit";
			}


			/// <summary>
			/// Text for display
			/// </summary>
			public string DisplayText
			{
				get
				{
					return this.mstrDisplayText;
				}
				set
				{
					this.mstrDisplayText=value;


					// Each line that starts with "." gets a second dot, and when the text holds
					// any dot, lone CR or LF line breaks become CRLF. For example, "a\n.b" is
					// stored as "a\r\n..b", while text with no dot is stored unchanged.
					this.mstrDisplayText=AstMailMessageAnalyzeTool.ConvertToDoubleDotStart(this.mstrDisplayText);
				}
			}

			/// <summary>
			/// R/O; Partial message (messages following a text for display)
			/// </summary>
			public string[] PartMessages
			{
				get
				{
					return this.mstrPartMessageArray;
				}
				set
				{
					// Assigning this replaces the whole list, including the display-text part.
					// Assigning any non-null array makes GetMessage use the multipart layout.
					this.mstrPartMessageArray=value;
				}
			}

			/// <summary>
			/// Add partial message
			/// </summary>
			/// <param name="srcMessage">Partial message</param>
			public void AddPartMessage(string srcMessage)
			{
				// The display text is wrapped as the first part only when the list is empty.
				// Changing DisplayText after this point does not change the multipart output.
				if(mstrPartMessageArray==null)
				{
					mstrPartMessageArray=new string[1];
					mstrPartMessageArray[0]=GetDisplayTextPartMessage(this.mstrDisplayText);					
				}

				// The list grows by one slot on each call, and the new part goes last.
				mstrPartMessageArray=AstArray.ConvertArrayLength(mstrPartMessageArray,mstrPartMessageArray.Length+1);

				mstrPartMessageArray[mstrPartMessageArray.Length-1]=srcMessage;


			}
			
			/// <summary>
			///Add partial message based on the specified file
			/// </summary>
			/// <param name="filePath">File path</param>
			/// <param name="fileNameEncoding">Encoding of file name</param>
			/// <param name="transferEncoding">Transfer encoding</param>
			public void AddPartMessage(string filePath,System.Text.Encoding fileNameEncoding,AstTransferEncodingType transferEncoding)
			{
				string strHeader="";
				string strTransferred="";

				string strFileName=System.IO.Path.GetFileName(filePath);
				// A file name that is not ASCII becomes an encoded word in fileNameEncoding and is
				// placed in the quoted filename parameter on a folded line.
				strFileName=AstMailMessageAnalyzeTool.ConvertToEncodedHeader(strFileName,fileNameEncoding);

				// Only base64 builds a part. For any other transfer encoding, strTransferred stays
				// empty and no part is added.
				switch(transferEncoding)
				{
					case AstTransferEncodingType.base64:
						strHeader="Content-Disposition: attachment;\r\n";
						strHeader=strHeader+" filename=\""+strFileName+"\"\r\n";
						strHeader+="Content-Transfer-Encoding: base64";

						strTransferred=AstMailMessageAnalyzeTool.ConvertToBase64String(filePath);
						break;
				}

				// A missing file or an empty file also gives an empty base64 string, so nothing is
				// added. Otherwise, the header block, a blank line and 76-character base64 lines
				// form the part.
				if(strTransferred!="")
				{
					AddPartMessage(strHeader+"\r\n\r\n"+strTransferred);
				}

			}
			
			/// <summary>
			/// Clear partial message
			/// </summary>
			public void ClearPartMessage()
			{
				// With the list null again, GetMessage returns to the single-part text/plain
				// layout.
				mstrPartMessageArray=null;
			}

			/// <summary>
			/// Builds the display part from this body's own encoding and transfer-encoding label,
			/// with a blank line between the part headers and the text.
			/// </summary>
			private string GetDisplayTextPartMessage(string displayText)
			{
				string strHeader="";
				
				strHeader=strHeader+"Content-Type: text/plain; charset=\""+mEnc.WebName+"\"\r\n";
				strHeader=strHeader+"Content-Transfer-Encoding: "+this.mstrTransferEncoding;
				
				string strResult="";
				
				strResult=strResult+strHeader+CRLF;
				strResult=strResult+CRLF;
				strResult=strResult+displayText;
				
				return strResult;
				
			}

		}



	}
}
