// Stand-in of the Unity engine: WWW over .NET's HttpClient (which honours http_proxy), file:// reads,
// WWWForm, and textures that hand on to StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using System.Net.Http;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public static Action<string> onRequest = url => {};

		public readonly string url;
		public string error;
		public string text = string.Empty;
		public byte[] bytes = new byte[0];

		// The request starts here and its answer arrives before the constructor returns.
		public WWW(string url)
		{
			this.url = url;
			onRequest(url);
			try {
				if (url.StartsWith("file://")) {
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				} else {
					HttpResponseMessage r = client.GetAsync(url).Result;
					bytes = r.Content.ReadAsByteArrayAsync().Result;
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				text = System.Text.Encoding.UTF8.GetString(bytes);
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		public static string EscapeURL(string s) => Uri.EscapeDataString(s);

		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
	}

	public class WWWForm
	{
		public byte[] data;
		public string fileName;

		/// <summary>
		/// Only the last call is kept and fieldName is dropped, whereas Unity's WWWForm sends every
		/// field added to it.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			data = contents;
			this.fileName = fileName;
		}
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		public int width, height;
		public TextureFormat format;
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public bool LoadImage(byte[] data)
		{
			try {
				ImageResult img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlue);
				width = img.Width;
				height = img.Height;
				pixels = new Color[width * height];
				for (int i = 0; i < pixels.Length; i++) {
					pixels[i] = new Color(img.Data[i * 3] / 255f, img.Data[i * 3 + 1] / 255f, img.Data[i * 3 + 2] / 255f);
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			byte[] rgb = new byte[width * height * 3];
			for (int i = 0; i < pixels.Length; i++) {
				rgb[i * 3] = (byte)(Mathf.Clamp01(pixels[i].r) * 255);
				rgb[i * 3 + 1] = (byte)(Mathf.Clamp01(pixels[i].g) * 255);
				rgb[i * 3 + 2] = (byte)(Mathf.Clamp01(pixels[i].b) * 255);
			}
			MemoryStream s = new MemoryStream();
			new ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, s, quality);
			return s.ToArray();
		}

		// There is no renderer: the screen read is blank.
		public void ReadPixels(Rect source, int destX, int destY) => pixels = new Color[width * height];

		/// <summary>
		/// Does nothing here, while in Unity this uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() {}

		public Color[] GetPixels(int miplevel) => (Color[])pixels.Clone();

		public void SetPixels(Color[] colors, int miplevel) => pixels = (Color[])colors.Clone();

		/// <summary>
		/// Takes the nearest pixel with no blending and clamps u and v at the edges, while Unity's
		/// GetPixelBilinear blends neighbouring pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v)
		{
			int x = Math.Clamp((int)(u * width), 0, width - 1), y = Math.Clamp((int)(v * height), 0, height - 1);
			return pixels[y * width + x];
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
	}
}
