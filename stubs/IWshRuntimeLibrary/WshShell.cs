// Stand-in for the Windows Script Host object model (COM IWshRuntimeLibrary: WshShell and
// IWshShortcut), which creates shell shortcut (.lnk) files. Save writes the shortcut file at its
// path as a freedesktop Desktop Entry (the Linux form of a launcher) holding target, arguments,
// description and icon.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string TargetPath { get; set; }
		string Arguments { get; set; }
		string Description { get; set; }
		string IconLocation { get; set; }
		void Save();
	}

	public class WshShellClass
	{
		/// <summary>Returns a shortcut for the path; nothing is written until Save.</summary>
		public object CreateShortcut(string PathLink)
		{
			return new WshShortcut(PathLink);
		}
	}

	internal class WshShortcut : IWshShortcut
	{
		private string fullName;
		private string targetPath = "";
		private string arguments = "";
		private string description = "";
		private string iconLocation = "";

		public WshShortcut(string fullName)
		{
			this.fullName = fullName;
		}

		public string TargetPath { get { return targetPath; } set { targetPath = value; } }
		public string Arguments { get { return arguments; } set { arguments = value; } }
		public string Description { get { return description; } set { description = value; } }
		public string IconLocation { get { return iconLocation; } set { iconLocation = value; } }

		public void Save()
		{
			string name = fullName.Substring(fullName.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			if (name.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(0, name.Length - 4);
			StringBuilder sb = new StringBuilder();
			sb.Append("[Desktop Entry]\n");
			sb.Append("Type=Application\n");
			sb.Append("Name=" + name + "\n");
			sb.Append("Comment=" + description + "\n");
			sb.Append("Exec=\"" + targetPath.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" + (arguments.Length > 0 ? " " + arguments : "") + "\n");
			sb.Append("Icon=" + iconLocation + "\n");
			File.WriteAllText(fullName, sb.ToString(), new UTF8Encoding(false));
		}
	}
}
