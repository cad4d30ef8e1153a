// Engine stand-in: UnityEngine.WWW. A file (file:// or a plain path) is read at once; an http(s)
// address is fetched in the background and isDone turns true when the answer (or the error) is in.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Reads a local file at once, but only polls an HTTP download when isDone, keepWaiting, error
	/// or assetBundle is read; Dispose here only drops the bytes, unlike Unity's WWW, which also
	/// aborts a download still running.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static HttpClient s_Http;

		byte[] m_Bytes;
		string m_Error;
		bool m_Done;
		Task<byte[]> m_Task;
		AssetBundle m_Bundle;

		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					if (s_Http == null) s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
					m_Task = s_Http.GetByteArrayAsync(url);
					return;
				}
				string path = url;
				if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					path = Uri.UnescapeDataString(new Uri(url).LocalPath);
				if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
				else m_Error = "Couldn't open file " + path;
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			m_Done = true;
		}

		void Poll()
		{
			if (m_Done || m_Task == null || !m_Task.IsCompleted) return;
			if (m_Task.IsFaulted || m_Task.IsCanceled)
				m_Error = m_Task.Exception == null ? "canceled" : m_Task.Exception.GetBaseException().Message;
			else m_Bytes = m_Task.Result;
			m_Done = true;
		}

		public bool isDone { get { Poll(); return m_Done; } }
		public override bool keepWaiting { get { return !isDone; } }

		public string error { get { Poll(); return m_Error; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && isDone && m_Bytes != null) m_Bundle = AssetBundle.LoadFromMemory(m_Bytes);
				return m_Bundle;
			}
		}

		public void Dispose()
		{
			m_Bytes = null;
		}
	}
}
