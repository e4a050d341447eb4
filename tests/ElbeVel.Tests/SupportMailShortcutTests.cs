/*
 * Checks the support-mail sender and the startup-shortcut writer, with the outbox folder for mail
 * named in an environment variable. A mail is built with a recipient, a subject, a body and two
 * attachments, and SendEmail writes it as an .eml file. The test then takes that file apart along
 * its MIME boundary and decodes each part. Without the variable, sending fails with an error code.
 * The shortcut is written only on Save, as text lines built from its target, arguments,
 * description and icon.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// The support mail (Simple MAPI stand-in) and the startup shortcut (WSH stand-in), driven the way
	/// MainForm.SendSupportEmail and MainForm.SetStartupShortcut drive them.
	/// </summary>
	public class SupportMailShortcutTests : IDisposable
	{
		/// <summary>
		/// A fresh folder for each test instance; Dispose deletes it and clears the outbox
		/// variable, so no later test finds a stale outbox.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "elbevel-mail-" + Guid.NewGuid().ToString("N"));

		public SupportMailShortcutTests() { Directory.CreateDirectory(dir); }

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(Win32Mapi.SimpleMapi.OutboxVariable, null);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void SupportMailWithTwoAttachmentsIsWrittenToTheOutboxAndReadsBack()
		{
			string outbox = Path.Combine(dir, "outbox");
			// The outbox folder is not created here; GetFiles on it after sending shows that it
			// exists then.
			Environment.SetEnvironmentVariable(Win32Mapi.SimpleMapi.OutboxVariable, outbox);
			File.WriteAllText(Path.Combine(dir, "app.config"), "<Configuration />");
			// The attachment holds non-text bytes, so it must come back byte for byte, not as
			// text.
			File.WriteAllBytes(Path.Combine(dir, "subs.opml"), new byte[] { 0, 1, 2, 250 });

			Win32Mapi.SimpleMapi mail = new Win32Mapi.SimpleMapi();
			mail.AddRecipient("beta@feedreader.example", null, Win32Mapi.SimpleMapi.RECIPIENT_TYPE.TO);
			mail.Subject = "GarbeBex Desktop Support Request: ";
			mail.Subject += "sync stops";
			mail.MessageBody = "sync stops\r\n\r\nCurrent Event Log:\r\n12:00 - Initializing\r\n";
			mail.AttachFile(Path.Combine(dir, "app.config"));
			mail.AttachFile(dir + "\\subs.opml"); // as MainForm builds it (MONO_IOMAP=all)
			Assert.True(mail.SendEmail());
			// Success means SendEmail returns true and ErrorCode stays 0.
			Assert.Equal(0, mail.ErrorCode);

			string eml = File.ReadAllText(Directory.GetFiles(outbox, "*.eml")[0]);
			// Each header is matched with the line breaks around it, so it must stand on its own
			// line.
			Assert.Contains("\r\nTo: <beta@feedreader.example>\r\n", eml);
			Assert.Contains("\r\nSubject: GarbeBex Desktop Support Request: sync stops\r\n", eml);
			// The boundary comes from the boundary parameter in the headers. The file holds four
			// delimiter lines: body, two attachments and the closing "--" one.
			string boundary = Regex.Match(eml, "boundary=\"([^\"]+)\"").Groups[1].Value;
			string[] parts = eml.Split(new string[] { "--" + boundary }, StringSplitOptions.None);
			Assert.Equal(5, parts.Length); // preamble, body, 2 attachments, closing "--"
			// The body part is base64, and it decodes as UTF-8 to exactly the text that was set.
			Assert.Equal(mail.MessageBody, Encoding.UTF8.GetString(PartData(parts[1])));
			Assert.Contains("filename=\"app.config\"", parts[2]);
			Assert.Equal("<Configuration />", Encoding.UTF8.GetString(PartData(parts[2])));
			Assert.Contains("filename=\"subs.opml\"", parts[3]);
			Assert.Equal(new byte[] { 0, 1, 2, 250 }, PartData(parts[3]));
		}

		[Fact]
		public void SupportMailFailsWithMapiErrorWhenThereIsNoOutbox()
		{
			Environment.SetEnvironmentVariable(Win32Mapi.SimpleMapi.OutboxVariable, null);
			Win32Mapi.SimpleMapi mail = new Win32Mapi.SimpleMapi();
			mail.AddRecipient("beta@feedreader.example", null, Win32Mapi.SimpleMapi.RECIPIENT_TYPE.TO);
			// With no outbox variable, sending fails and the error code is above 1.
			Assert.False(mail.SendEmail());
			// MainForm warns for codes above 1 (1 is the user's cancel).
			Assert.True(mail.ErrorCode > 1);
		}

		[Fact]
		public void StartupShortcutIsWrittenWithTargetArgumentsDescriptionAndIcon()
		{
			string fileName = Path.Combine(dir, "GarbeBex Desktop.lnk");
			IWshRuntimeLibrary.WshShellClass shell = new IWshRuntimeLibrary.WshShellClass();
			// CreateShortcut returns an object that must be cast. Nothing is written until Save,
			// as the File.Exists check confirms.
			IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(fileName);
			shortcut.TargetPath = "/opt/elbevel/ElbeVel.exe";
			shortcut.Description = "Start GarbeBex Desktop";
			shortcut.IconLocation = "/opt/elbevel/ElbeVel.exe";
			shortcut.Arguments = "-d";
			Assert.False(File.Exists(fileName));
			shortcut.Save();

			string text = File.ReadAllText(fileName);
			// Lines end with a bare "\n". The target is quoted, and the arguments follow after a
			// space; the description goes into Comment and the icon path is left unquoted.
			Assert.Contains("Exec=\"/opt/elbevel/ElbeVel.exe\" -d\n", text);
			Assert.Contains("Comment=Start GarbeBex Desktop\n", text);
			Assert.Contains("Icon=/opt/elbevel/ElbeVel.exe\n", text);
		}

		private static byte[] PartData(string part)
		{
			// Part data starts after the first blank line that ends the part's headers, and line
			// breaks are removed before the base64 is decoded. If there is no blank line, IndexOf
			// gives -1, so start becomes 3.
			int start = part.IndexOf("\r\n\r\n") + 4;
			return Convert.FromBase64String(part.Substring(start).Replace("\r\n", ""));
		}
	}
}
