// Stand-in for the Unity engine's WWW: real HTTP through HttpClient and the process's proxy setting
// (http_proxy, or HttpClient.DefaultProxy), run in the background; coroutines that yield it resume when done.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		public readonly string url;
		volatile bool done;
		byte[] bytes_ = new byte[0];
		string error_;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Hashtable headers)
		{
			try
			{
				using(HttpClient client = new HttpClient())
				{
					HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if(postData != null)
						request.Content = new ByteArrayContent(postData);
					if(headers != null)
						foreach(DictionaryEntry header in headers)
							if(request.Content == null || !request.Content.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value))
								request.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
					HttpResponseMessage response = await client.SendAsync(request);
					bytes_ = await response.Content.ReadAsByteArrayAsync();
					if(!response.IsSuccessStatusCode)
						error_ = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch(Exception e)
			{
				error_ = e.Message;
			}
			done = true;
		}

		public bool isDone
		{
			get { return done; }
		}

		public string error
		{
			get { return error_; }
		}

		public byte[] bytes
		{
			get { return bytes_; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes_); }
		}

		/// <summary>The answer decoded as an image; null when it is none.</summary>
		public Texture2D texture
		{
			get
			{
				try
				{
					StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(bytes_, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
					Color32[] pixels = new Color32[image.Width * image.Height];
					for(int i = 0; i < pixels.Length; i++)
						pixels[i] = new Color32(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]);
					Texture2D texture = new Texture2D(image.Width, image.Height);
					texture.SetPixels32(pixels);
					return texture;
				}
				catch(Exception e)
				{
					Debug.LogError("[WWW] not an image: " + e.Message);
					return null;
				}
			}
		}
	}
}
