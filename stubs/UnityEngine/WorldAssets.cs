// Stand-in for the Unity engine (no rendering): materials, shaders, textures (real pixels and PNG encoding), sprites and meshes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				found[name] = s;
			}
			return s;
		}
	}

	// Property values only; a plain material has "_Color" (white) and "_MainTex".
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
			colors["_Color"] = Color.white;
			textures["_MainTex"] = null;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		internal override Object CloneObject() { return new Material(this); }

		public Color color
		{
			get { Color c; return colors.TryGetValue("_Color", out c) ? c : new Color(0f, 0f, 0f, 0f); }
			set { colors["_Color"] = value; }
		}

		public Texture mainTexture
		{
			get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
			set { textures["_MainTex"] = value; }
		}

		public bool HasProperty(string name)
		{
			return colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
		}

		public void SetFloat(string name, float value) { floats[name] = value; }

		public void SetTextureOffset(string name, Vector2 value)
		{
			offsets[name] = value;
			if (!textures.ContainsKey(name)) textures[name] = null;
		}
	}

	public class Texture : Object
	{
		protected int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public enum TextureFormat
	{
		RGB24 = 3, RGBA32 = 4,
	}

	// Pixels kept in memory, rows bottom to top (index y * width + x), like Unity.
	public class Texture2D : Texture
	{
		Color32[] pixels;
		TextureFormat m_format;

		// A new texture is blank: opaque white.
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_format = format;
			name = "";
			pixels = new Color32[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
		}

		internal override Object CloneObject()
		{
			Texture2D t = (Texture2D)MemberwiseClone();
			t.pixels = (Color32[])pixels.Clone();
			return t;
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void Apply() { }

		// Copies the screen area into the texture at (destX, destY): the screen is blank (opaque black).
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int y = destY; y < destY + h && y < m_height; y++)
				for (int x = destX; x < destX + w && x < m_width; x++)
					pixels[y * m_width + x] = new Color32(0, 0, 0, 255);
		}

		// PNG: RGB when the format has no alpha, else RGBA; 8 bits a channel, no filtering, zlib.
		public byte[] EncodeToPNG()
		{
			bool alpha = m_format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			byte[] raw = new byte[m_height * (1 + m_width * bpp)];
			int o = 0;
			for (int y = m_height - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < m_width; x++)
				{
					Color32 c = pixels[y * m_width + x];
					raw[o++] = c.r;
					raw[o++] = c.g;
					raw[o++] = c.b;
					if (alpha) raw[o++] = c.a;
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
				zs.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, m_width);
			PutInt(ihdr, 4, m_height);
			ihdr[8] = 8;
			ihdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc32.Update(0xffffffffu, head, 4, 4);
			crc = Crc32.Update(crc, data, 0, data.Length) ^ 0xffffffffu;
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}
	}

	// CRC-32 (reflected, polynomial 0xedb88320) without the initial and final inversion: PNG chunks, Animator hashes.
	internal static class Crc32
	{
		static uint[] table;

		internal static uint Step(uint crc, byte b)
		{
			if (table == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				table = t;
			}
			return table[(crc ^ b) & 0xff] ^ (crc >> 8);
		}

		internal static uint Update(uint crc, byte[] b, int start, int count)
		{
			for (int i = start; i < start + count; i++) crc = Step(crc, b[i]);
			return crc;
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color32[] m_colors = new Color32[0];
		int[] m_triangles = new int[0];
		Bounds m_bounds;

		public Mesh() { name = ""; }

		// The arrays are never changed in place, so a clone (Object.CloneObject) may share them.
		// The arrays are copied in and out, as in Unity.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = (Vector3[])value.Clone(); }
		}
		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = (Vector2[])value.Clone(); }
		}
		public Color32[] colors32
		{
			get { return (Color32[])m_colors.Clone(); }
			set { m_colors = (Color32[])value.Clone(); }
		}
		public int[] triangles
		{
			set { m_triangles = (int[])value.Clone(); RecalculateBounds(); }
		}
		public int vertexCount { get { return m_vertices.Length; } }
		public Bounds bounds { get { return m_bounds; } }

		// For the engine's own reads (colliders) without copying.
		internal Vector3[] rawVertices { get { return m_vertices; } }
		internal int[] rawTriangles { get { return m_triangles; } }

		public void MarkDynamic() { }

		public void RecalculateBounds() { m_bounds = BoundsOf(m_vertices); }

		// The box around the points (all zero when there are none).
		internal static Bounds BoundsOf(Vector3[] points)
		{
			Bounds b = new Bounds();
			if (points.Length == 0) return b;
			Vector3 mn = points[0], mx = points[0];
			foreach (Vector3 v in points)
			{
				mn = Vector3.Min(mn, v);
				mx = Vector3.Max(mx, v);
			}
			b.SetMinMax(mn, mx);
			return b;
		}

		// Normals are never read here.
		public void RecalculateNormals() { }
	}
}
