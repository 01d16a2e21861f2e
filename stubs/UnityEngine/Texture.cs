// Stand-in of the Unity engine, written for this project's calls: Texture, Texture2D (real PNG encoding), RenderTexture.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// No pixel data is kept: RenderTexture ignores depth, the four-argument Texture2D constructor
	/// ignores format and mipChain, and Apply uploads nothing, unlike Unity's textures.
	/// </summary>
	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }
	}

	public class Texture2D : Texture
	{
		static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] crcTable;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		internal void Resize(int w, int h)
		{
			width = w;
			height = h;
		}

		// Nothing is rendered: every pixel is black, before and after.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		// RGB, the format the captures ask for; all rows black.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++)
					z.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(signature, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, (uint)width);
			WriteBE(ihdr, 4, (uint)height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			WriteBE(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
				b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			WriteBE(b, 8 + data.Length, Crc(b, 4, 4 + data.Length));
			s.Write(b, 0, b.Length);
		}

		static uint Crc(byte[] b, int at, int count)
		{
			if (crcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = at; i < at + count; i++)
				crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		// Size from a PNG's IHDR; the pixels stay blank. False when the data is not a PNG.
		internal bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
				return false;
			for (int i = 0; i < 8; i++)
				if (data[i] != signature[i])
					return false;
			Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
			return true;
		}

		internal static Texture2D LoadPng(string file)
		{
			Texture2D tex = new Texture2D(0, 0);
			try
			{
				if (!tex.LoadImage(File.ReadAllBytes(file)))
					return null;
			}
			catch (IOException)
			{
				return null;
			}
			return tex;
		}
	}
}
