// Stands in for the Unity engine's graphics classes, which are not here. There is no renderer:
// materials, textures and render targets keep their fields, and GL draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader
	{
		public string name;

		/// <summary>
		/// Find always returns a new Shader with the given name, even a name no shader has; Unity
		/// returns null when it finds no shader by that name.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Texture
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public byte[] m_data;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// LoadImage keeps the bytes as given and always returns true, so width and height keep
		/// their constructed values; Unity decodes PNG or JPG data, resizes the texture to the
		/// image and returns false on data it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			m_data = data;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public static RenderTexture GetTemporary(int width, int height)
		{
			return new RenderTexture { width = width, height = height };
		}

		/// <summary>
		/// ReleaseTemporary does nothing here, and GetTemporary always makes a new texture; Unity
		/// keeps a pool that GetTemporary draws from and ReleaseTemporary returns textures to.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public class Object
	{
		// There is no native object to release.
		public static void Destroy(Object obj)
		{
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public int passCount = 1;
		private Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public bool SetPass(int pass)
		{
			return pass >= 0 && pass < passCount;
		}

		public void SetTexture(string name, Texture value) { m_properties[name] = value; }
		public void SetFloat(string name, float value) { m_properties[name] = value; }
		public void SetVector(string name, Vector4 value) { m_properties[name] = value; }
	}

	public static class GL
	{
		public const int QUADS = 7;

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}
}
