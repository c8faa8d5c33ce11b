// Stand-in for UnityEngine's Resources, TextAsset, Texture2D (with TextureWrapMode) and WWW's URL escaping.
// Resources.Load gives what the host registered for the path (UnityHost.RegisterResource), else a TextAsset read from
// the Resources/ folder beside the running program (AppContext.BaseDirectory/Resources/<path>.xml|.txt|.bytes|...),
// else null. Texture2D keeps a size and an RGBA pixel array: LoadImage reads only the size from a PNG or JPEG header
// (the pixels are left blank); EncodeToPNG writes a real PNG of the pixels; EncodeToJPG has no JPEG encoder and
// gives the same PNG bytes.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return UnityHost.LoadResource(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return UnityHost.LoadResource(path) as T;
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_bytes;

		public TextAsset(string text)
		{
			m_bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		// The stand-in's own, for hosts registering binary resources.
		public TextAsset(byte[] bytes)
		{
			m_bytes = bytes ?? new byte[0];
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		private int m_width;
		private int m_height;
		private Color[] m_pixels;   // row 0 is the bottom row; null: all clear

		public Texture2D(int width, int height)
		{
			m_width = Math.Max(0, width);
			m_height = Math.Max(0, height);
		}

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public TextureWrapMode wrapMode { get; set; }

		// Takes the size from a PNG or JPEG header; the pixels are blank. Unreadable data: false, an 8x8 texture.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			bool ok = ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h);
			if (!ok)
			{
				w = 8;
				h = 8;
			}
			m_width = w;
			m_height = h;
			m_pixels = null;
			return ok;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] block = new Color[blockWidth * blockHeight];
			if (m_pixels != null)
				for (int j = 0; j < blockHeight; j++)
					Array.Copy(m_pixels, (y + j) * m_width + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_width * m_height)
				throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
			m_pixels = (Color[])colors.Clone();
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, m_width);
			WriteBigEndian(header, 4, m_height);
			header[8] = 8;    // bits per sample
			header[9] = 6;    // RGBA
			WriteChunk(png, "IHDR", header);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + m_width * 4];
				for (int y = m_height - 1; y >= 0; y--)
				{
					for (int x = 0; x < m_width; x++)
					{
						Color c = m_pixels == null ? Color.clear : m_pixels[y * m_width + x];
						row[1 + x * 4] = ToByte(c.r);
						row[2 + x * 4] = ToByte(c.g);
						row[3 + x * 4] = ToByte(c.b);
						row[4 + x * 4] = ToByte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public byte[] EncodeToJPG()
		{
			return EncodeToPNG();
		}

		public byte[] EncodeToJPG(int quality)
		{
			return EncodeToPNG();
		}

		private static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		private static bool ReadPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 0x50 || d[2] != 0x4E || d[3] != 0x47
				|| d[12] != (byte)'I' || d[13] != (byte)'H' || d[14] != (byte)'D' || d[15] != (byte)'R')
				return false;
			w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
			h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			return w > 0 && h > 0;
		}

		private static bool ReadJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 3 < d.Length)
			{
				if (d[i] != 0xFF)
					return false;
				byte marker = d[i + 1];
				if (marker == 0xFF)
				{
					i++;
					continue;
				}
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
				{
					i += 2;
					continue;
				}
				int len = (d[i + 2] << 8) | d[i + 3];
				bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (frame)
				{
					if (i + 8 >= d.Length)
						return false;
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}

		private static void WriteBigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length);
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
			s.Write(tail, 0, 4);
		}

		private static uint[] s_crcTable;

		private static uint Crc(uint crc, byte[] data, int offset, int count)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_crcTable = table;
			}
			for (int i = offset; i < offset + count; i++)
				crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	// Only the URL escaping of Unity's WWW: form style (space as '+', UTF-8 %XX), and its inverse.
	public partial class WWW
	{
		public static string EscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlDecode(s);
		}
	}
}
