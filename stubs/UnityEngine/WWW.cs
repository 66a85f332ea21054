// Stand-in for Unity's WWW download: reads file:// and http(s):// addresses in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string m_url;
		readonly Task<byte[]> m_task;

		public WWW(string url)
		{
			m_url = url;
			m_task = Task.Run(() => Fetch(url));
		}

		static async Task<byte[]> Fetch(string url)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile)
			{
				return File.ReadAllBytes(uri.LocalPath);
			}
			return await s_client.GetByteArrayAsync(uri);
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return m_task.IsCompleted; }
		}

		public float progress
		{
			get { return isDone ? 1.0f : 0.0f; }
		}

		public string error
		{
			get { return m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : null; }
		}

		public byte[] bytes
		{
			get { return m_task.IsCompleted && !m_task.IsFaulted ? m_task.Result : new byte[0]; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>The downloaded image, or null when the bytes are not a PNG or JPEG.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				return tex.LoadImage(bytes) ? tex : null;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}
	}
}
