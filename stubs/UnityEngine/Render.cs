// Stand-in for the Unity engine's cameras (real perspective and orthographic projection, frustum test), renderers,
// materials, textures (blank pixels, real PNG files), audio (played is recorded, not heard) and the one Java call the
// scripts make on Android. There is no renderer: Camera.Render draws nothing.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5;
		public bool orthographic;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;

		public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;

		// Half the view's height at depth z (at any depth when orthographic).
		float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect r = pixelRect;
			float hy = HalfHeight(v.z), hx = hy * r.width / r.height;
			return new Vector3(r.x + (v.x / hx + 1) / 2 * r.width, r.y + (v.y / hy + 1) / 2 * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			float hy = HalfHeight(position.z), hx = hy * r.width / r.height;
			var v = new Vector3(((position.x - r.x) / r.width * 2 - 1) * hx, ((position.y - r.y) / r.height * 2 - 1) * hy, position.z);
			return transform.position + transform.rotation * v;
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return ScreenToWorldPoint(new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 a = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(a, ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1)) - a);
		}

		/// <summary>Draws nothing: the stand-in has no renderer, so a target texture keeps its blank pixels.</summary>
		public void Render() { }
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes of the camera's view, their normals pointing inwards.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 P(float x, float y, float z) => camera.ViewportToWorldPoint(new Vector3(x, y, z));
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 n00 = P(0, 0, n), n01 = P(0, 1, n), n11 = P(1, 1, n), n10 = P(1, 0, n), f00 = P(0, 0, f), f01 = P(0, 1, f), f11 = P(1, 1, f), f10 = P(1, 0, f);
			Vector3 inside = (n00 + n11 + f00 + f11) / 4;
			var planes = new[] { new Plane(n00, n01, f01), new Plane(n10, f10, f11), new Plane(n00, f00, f10), new Plane(n01, n11, f11), new Plane(n00, n10, n11), new Plane(f00, f11, f10) };
			for (int i = 0; i < 6; i++)
				if (planes[i].GetDistanceToPoint(inside) < 0) { planes[i].normal = -planes[i].normal; planes[i].distance = -planes[i].distance; }
			return planes;
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (var p in planes)
			{
				Vector3 e = bounds.extents, n = p.normal;
				Vector3 far = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
				if (p.GetDistanceToPoint(far) < 0) return false;
			}
			return true;
		}
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		bool instanced;

		/// <summary>The renderer's own copy of its material, made on first use and named "&lt;name&gt; (Instance)" as Unity does.</summary>
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = false; }
		}

		/// <summary>The world box around the object's unit cube.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 min = Vector3.one * float.MaxValue, max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds((min + max) / 2, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		/// <summary>RGB rows from the bottom; blank, as nothing renders into them.</summary>
		internal readonly byte[] pixels;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; pixels = new byte[width * height * 3]; }
	}

	public class Texture2D : Texture
	{
		byte[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 3]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Copies the source rectangle of RenderTexture.active into this texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var rt = RenderTexture.active ?? throw new InvalidOperationException("ReadPixels needs an active RenderTexture");
			int w = Math.Min((int)source.width, Math.Min(rt.width - (int)source.x, width - destX)), h = Math.Min((int)source.height, Math.Min(rt.height - (int)source.y, height - destY));
			for (int y = 0; y < h; y++)
				Array.Copy(rt.pixels, (((int)source.y + y) * rt.width + (int)source.x) * 3, pixels, ((destY + y) * width + destX) * 3, w * 3);
		}
		/// <summary>Uploads the pixels to the graphics device; there is none, so the pixels stay where EncodeToPNG reads them.</summary>
		public void Apply() { }

		/// <summary>Sets the size from a PNG's header.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = BigEndian(data, 16); height = BigEndian(data, 20);
			pixels = new byte[width * height * 3];
			return true;
		}
		static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

		/// <summary>A real PNG of the texture's RGB pixels.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = height - 1; y >= 0; y--) { z.WriteByte(0); z.Write(pixels, y * width * 3, width * 3); }
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			Put(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			Put(b, 8 + data.Length, (int)~crc);
			s.Write(b);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		/// <summary>Set by Play: there is no sound device, so playing is only recorded.</summary>
		public bool isPlaying;
		public void Play() => isPlaying = clip != null;

		/// <summary>A "One shot audio" object playing the clip, destroyed after the clip's length.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip; source.volume = volume;
			source.Play();
			Destroy(go, clip.length);
		}
	}

	/// <summary>Answers the one Java call the scripts make, java.util.Locale.getDefault().getLanguage(), from the machine's culture.</summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		bool disposed;
		public AndroidJavaObject(string className) { this.className = className; }
		public T Call<T>(string methodName, params object[] args) =>
			disposed ? throw new ObjectDisposedException(className)
			: className == "java.util.Locale" && methodName == "getLanguage" ? (T)(object)CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
			: throw new NotSupportedException(className + "." + methodName);
		/// <summary>Releases the Java reference; the object can't be called after.</summary>
		public void Dispose() => disposed = true;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T CallStatic<T>(string methodName, params object[] args) =>
			className == "java.util.Locale" && methodName == "getDefault" ? (T)(object)new AndroidJavaObject(className)
			: throw new NotSupportedException(className + "." + methodName);
	}
}
