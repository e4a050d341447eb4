// Stand-in for Windows Simple MAPI (mapi32.dll MAPISendMail), which hands a message to the user's
// mail program. The mail program is a host and is not rebuilt here: SendEmail writes the message as
// an RFC 822 .eml file (MIME multipart, attachments in base64, "X-Unsent: 1" so a mail program
// opens it as a draft) into the outbox folder named by the environment variable SIMPLEMAPI_OUTBOX.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Win32Mapi
{
	public class SimpleMapi
	{
		/// <summary>Names the outbox folder that stands for the mail program.</summary>
		public const string OutboxVariable = "SIMPLEMAPI_OUTBOX";

		// Simple MAPI result codes.
		private const int MAPI_E_FAILURE = 2;
		private const int MAPI_E_ATTACHMENT_NOT_FOUND = 11;

		public enum RECIPIENT_TYPE
		{
			TO = 1
		}

		private ArrayList recipients = new ArrayList();
		private ArrayList attachments = new ArrayList();
		private string subject = "";
		private string messageBody = "";
		private int errorCode = 0;

		public SimpleMapi()
		{
		}

		public string Subject
		{
			get { return subject; }
			set { subject = value; }
		}

		public string MessageBody
		{
			get { return messageBody; }
			set { messageBody = value; }
		}

		/// <summary>The Simple MAPI code of the last SendEmail; 0 on success.</summary>
		public int ErrorCode
		{
			get { return errorCode; }
		}

		public void AddRecipient(string address, string name, RECIPIENT_TYPE type)
		{
			recipients.Add(new string[] { address, name });
		}

		public void AttachFile(string path)
		{
			attachments.Add(path);
		}

		/// <summary>
		/// Writes the message into the outbox. Returns false with ErrorCode set when there is no outbox
		/// (no mail program), an attachment is missing or the file cannot be written.
		/// </summary>
		public bool SendEmail()
		{
			errorCode = 0;
			string outbox = Environment.GetEnvironmentVariable(OutboxVariable);
			if (outbox == null || outbox.Length == 0)
			{
				errorCode = MAPI_E_FAILURE;
				return false;
			}
			foreach (string path in attachments)
			{
				if (!File.Exists(path))
				{
					errorCode = MAPI_E_ATTACHMENT_NOT_FOUND;
					return false;
				}
			}
			try
			{
				Directory.CreateDirectory(outbox);
				string boundary = "=_part_" + Guid.NewGuid().ToString("N");
				StringBuilder sb = new StringBuilder();
				sb.Append("X-Unsent: 1\r\n");
				sb.Append("Date: " + DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture) + DateTime.Now.ToString("zzz").Replace(":", "") + "\r\n");
				ArrayList to = new ArrayList();
				foreach (string[] r in recipients)
					to.Add(r[1] == null || r[1].Length == 0 ? "<" + r[0] + ">" : EncodeWord(r[1]) + " <" + r[0] + ">");
				if (to.Count > 0)
					sb.Append("To: ").Append(string.Join(",\r\n ", (string[])to.ToArray(typeof(string)))).Append("\r\n");
				sb.Append("Subject: " + EncodeWord(subject) + "\r\n");
				sb.Append("MIME-Version: 1.0\r\n");
				sb.Append("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n\r\n");
				sb.Append("This is a multi-part message in MIME format.\r\n");
				AppendPart(sb, boundary, "text/plain; charset=utf-8", null, Encoding.UTF8.GetBytes(messageBody));
				foreach (string path in attachments)
				{
					string name = path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
					AppendPart(sb, boundary, "application/octet-stream; name=\"" + name + "\"", name, File.ReadAllBytes(path));
				}
				sb.Append("--" + boundary + "--\r\n");

				string file = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".eml");
				File.WriteAllText(file, sb.ToString(), Encoding.ASCII);
			}
			catch (Exception)
			{
				errorCode = MAPI_E_FAILURE;
				return false;
			}
			return true;
		}

		private static void AppendPart(StringBuilder sb, string boundary, string contentType, string fileName, byte[] data)
		{
			sb.Append("--" + boundary + "\r\n");
			sb.Append("Content-Type: " + contentType + "\r\n");
			sb.Append("Content-Transfer-Encoding: base64\r\n");
			if (fileName != null)
				sb.Append("Content-Disposition: attachment; filename=\"" + fileName + "\"\r\n");
			sb.Append("\r\n");
			string b64 = Convert.ToBase64String(data);
			for (int i = 0; i < b64.Length; i += 76)
				sb.Append(b64.Substring(i, Math.Min(76, b64.Length - i))).Append("\r\n");
		}

		// RFC 2047 encoded word for header text that is not plain ASCII.
		private static string EncodeWord(string text)
		{
			foreach (char c in text)
			{
				if (c < 32 || c > 126)
					return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
			}
			return text;
		}
	}
}
