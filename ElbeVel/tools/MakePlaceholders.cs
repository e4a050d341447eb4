// Writes the blank placeholder art of ElbeVel: the tray icons in
// ElbeVel/icon/, Properties/Resources.resx and the form .resx files (MainForm, FeedManager,
// ChooseLocation). Each image is a plain 16x16 square; the colour only tells the states apart.
// Run from ElbeVel: mcs -r:System.Windows.Forms tools/MakePlaceholders.cs -out:/tmp/mp.exe && mono /tmp/mp.exe
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

[Serializable]
class ImageStreamData : ISerializable
{
	byte[] data;
	public ImageStreamData(byte[] data) { this.data = data; }
	// Written under the name of System.Windows.Forms.ImageListStreamer, whose only member is "Data".
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AssemblyName = "System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
		info.FullTypeName = "System.Windows.Forms.ImageListStreamer";
		info.AddValue("Data", data);
	}
}

static class MakePlaceholders
{
	const int S = 16;

	// 16x16, 4 bits per pixel icon: colour c fills the square, a white dot at (dx, dy) when dx >= 0.
	static byte[] Ico(uint c, int dx, int dy)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		int xorRow = S / 2, andRow = 4;
		int bmpSize = 40 + 16 * 4 + (xorRow + andRow) * S;
		w.Write((short)0); w.Write((short)1); w.Write((short)1);
		w.Write((byte)S); w.Write((byte)S); w.Write((byte)16); w.Write((byte)0);
		w.Write((short)1); w.Write((short)4); w.Write(bmpSize); w.Write(22);
		w.Write(40); w.Write(S); w.Write(S * 2); w.Write((short)1); w.Write((short)4);
		w.Write(0); w.Write((xorRow + andRow) * S); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
		uint[] pal = new uint[16];
		pal[1] = c; pal[2] = 0xFFFFFF;
		foreach (uint p in pal) w.Write(p);
		for (int y = S - 1; y >= 0; y--)
			for (int x = 0; x < S; x += 2)
				w.Write((byte)((Px(x, y, dx, dy) << 4) | Px(x + 1, y, dx, dy)));
		for (int i = 0; i < andRow * S; i++) w.Write((byte)0);
		return ms.ToArray();
	}

	static int Px(int x, int y, int dx, int dy)
	{
		return (dx >= 0 && Math.Abs(x - dx) <= 1 && Math.Abs(y - dy) <= 1) ? 2 : 1;
	}

	static byte[] Png(uint c)
	{
		using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(S, S))
		{
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
				g.Clear(System.Drawing.Color.FromArgb((int)(0xFF000000 | c)));
			MemoryStream ms = new MemoryStream();
			b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			return ms.ToArray();
		}
	}

	// BMP file holding the images side by side, four to a row, bottom-up: 4 bits per pixel with
	// image i in palette colour i + 1, or the 1 bit mask (all opaque).
	static byte[] Bmp(uint[] cols, bool mask)
	{
		int w = S * 4, h = S * ((cols.Length + 3) / 4);
		int bpp = mask ? 1 : 4;
		int row = ((w * bpp + 31) / 32) * 4;
		int pal = mask ? 2 : 16;
		int off = 14 + 40 + pal * 4;
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		// As the image list writes it, bfSize holds the header size only; biSizeImage gives the bits.
		bw.Write((byte)'B'); bw.Write((byte)'M'); bw.Write(off); bw.Write(0); bw.Write(off);
		bw.Write(40); bw.Write(w); bw.Write(h); bw.Write((short)1); bw.Write((short)bpp);
		bw.Write(0); bw.Write(row * h); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
		for (int i = 0; i < pal; i++)
			bw.Write(mask ? (i == 0 ? 0u : 0xFFFFFFu) : (i > 0 && i <= cols.Length ? cols[i - 1] : 0u));
		for (int y = h - 1; y >= 0; y--)
		{
			if (mask) { bw.Write(new byte[row]); continue; }
			for (int x = 0; x < w; x += 2)
			{
				int i = (y / S) * 4 + x / S + 1;
				if (i > cols.Length) i = 0;
				bw.Write((byte)((i << 4) | i));
			}
		}
		return ms.ToArray();
	}

	// The ImageListStreamer "Data": "MSFt" and the run-length coded image list (header "IL"
	// version 0x101, then the image and mask bitmaps), as the forms designer stores it.
	static byte[] ImageStream(uint[] cols)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write((ushort)0x4C49); w.Write((ushort)0x101);
		w.Write((ushort)cols.Length); w.Write((ushort)cols.Length); w.Write((ushort)4);
		w.Write((ushort)S); w.Write((ushort)S); w.Write(0xFFFFFFFF); w.Write((ushort)0x05);
		for (int i = 0; i < 4; i++) w.Write((short)-1);
		w.Write(Bmp(cols, false));
		w.Write(Bmp(cols, true));
		byte[] raw = ms.ToArray();
		MemoryStream o = new MemoryStream();
		o.Write(Encoding.ASCII.GetBytes("MSFt"), 0, 4);
		for (int i = 0; i < raw.Length; )
		{
			int n = 1;
			while (i + n < raw.Length && raw[i + n] == raw[i] && n < 255) n++;
			o.WriteByte((byte)n); o.WriteByte(raw[i]);
			i += n;
		}
		MemoryStream ser = new MemoryStream();
		new BinaryFormatter().Serialize(ser, new ImageStreamData(o.ToArray()));
		return ser.ToArray();
	}

	static string Data(string name, string type, byte[] bytes)
	{
		string mime = type == null ? "application/x-microsoft.net.object.binary.base64" : "application/x-microsoft.net.object.bytearray.base64";
		return "  <data name=\"" + name + "\"" + (type == null ? "" : " type=\"" + type + "\"") + " mimetype=\"" + mime + "\">\n" +
			"    <value>" + Convert.ToBase64String(bytes) + "</value>\n  </data>\n";
	}

	static void Resx(string path, string body)
	{
		File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n" +
			"  <resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>\n" +
			"  <resheader name=\"version\"><value>2.0</value></resheader>\n" +
			"  <resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n" +
			"  <resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n" +
			body + "</root>\n");
	}

	const string BITMAP = "System.Drawing.Bitmap, System.Drawing";
	const string ICON = "System.Drawing.Icon, System.Drawing";
	const uint BLUE = 0x2060C0, RED = 0xD02020, AMBER = 0xE0A000, GREEN = 0x20A040, GREY = 0x909090;

	static void Main()
	{
		Directory.CreateDirectory("icon");
		// Frames of the sync animation: the dot walks round the square.
		string[] frames = { "rt", "r", "rb", "u", "lb", "l", "lt" };
		int[,] dots = { { 12, 3 }, { 12, 8 }, { 12, 12 }, { 8, 12 }, { 3, 12 }, { 3, 8 }, { 3, 3 } };
		for (int i = 0; i < frames.Length; i++)
			File.WriteAllBytes("icon/ngicon_" + frames[i] + ".ico", Ico(BLUE, dots[i, 0], dots[i, 1]));
		File.WriteAllBytes("icon/ngicon_16.ico", Ico(BLUE, -1, -1));
		File.WriteAllBytes("icon/ngicon_error.ico", Ico(RED, -1, -1));
		File.WriteAllBytes("icon/ngicon_busy.ico", Ico(AMBER, -1, -1));
		File.WriteAllBytes("icon/ngicon_newposts_16.ico", Ico(GREEN, -1, -1));

		StringBuilder sb = new StringBuilder();
		foreach (string n in new string[] { "EditInformationHS", "p3oEnetres", "PublishToWebHS", "disconnect2", "FullScreen", "garbebex", "EnvelopeHS", "FillUpHS", "FillDownHS" })
			sb.Append(Data(n, BITMAP, Png(GREY)));
		sb.Append(Data("ngicon_16", BITMAP, Png(BLUE)));
		sb.Append(Data("error", BITMAP, Png(RED)));
		Resx("Properties/Resources.resx", sb.ToString());

		byte[] appIcon = Ico(BLUE, -1, -1);
		Resx("MainForm.resx",
			Data("niNgIcon.Icon", ICON, appIcon) +
			Data("cmiShowTrayReader.Image", BITMAP, Png(GREY)) +
			Data("cmiCheckForNotifications.Image", BITMAP, Png(GREY)) +
			Data("cmiNotifierOptions.Image", BITMAP, Png(GREY)) +
			// error.png, question.png, OK.png, services.png: the row status image indexes 0 to 3.
			Data("ilMain.ImageStream", null, ImageStream(new uint[] { RED, AMBER, GREEN, BLUE })) +
			Data("$this.Icon", ICON, appIcon));
		Resx("TrayAlert/FeedManager.resx", Data("$this.Icon", ICON, appIcon));
		Resx("TrayAlert/ChooseLocation.resx", Data("$this.Icon", ICON, appIcon));
	}
}
