// Stand-in for UnityEngine.WWW (headless): file:// (and plain paths) read at once but done only from the next frame on,
// as a real download is; http(s):// through HttpClient, waited for at the first check (so a download from a local
// test server ends as a file does).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IEngineWait
	{
		static readonly HttpClient engineHttp = new HttpClient();
		readonly string engineUrl;
		Task<byte[]> engineTask;
		CancellationTokenSource engineCancel;
		byte[] engineBytes = new byte[0];
		string engineError;
		bool engineDone;
		AssetBundle engineBundle;
		bool engineBundleRead;
		readonly int engineReadyFrame;

		public WWW(string url)
		{
			engineUrl = url ?? "";
			engineReadyFrame = EngineLoop.Frame + 1;
			try {
				if (engineUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || engineUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
					engineCancel = new CancellationTokenSource();
					engineTask = EngineGet(engineUrl, engineCancel.Token);
					return;
				}
				if (engineUrl == "") throw new ArgumentException("empty URL");
				string path = engineUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? engineUrl.Substring(7) : engineUrl;
				engineBytes = File.ReadAllBytes(Uri.UnescapeDataString(path));
			} catch (Exception e) {
				engineError = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + engineUrl : e.Message;
			}
			engineDone = true;
		}

		static async Task<byte[]> EngineGet(string url, CancellationToken token)
		{
			using (var response = await engineHttp.GetAsync(url, token).ConfigureAwait(false)) {
				if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
			}
		}

		bool EngineCheck()
		{
			if (engineDone) return EngineLoop.Frame >= engineReadyFrame;
			((IAsyncResult)engineTask).AsyncWaitHandle.WaitOne();
			if (engineTask.Status == TaskStatus.RanToCompletion) engineBytes = engineTask.Result;
			else engineError = engineTask.IsCanceled ? "aborted" : (engineTask.Exception.InnerException ?? engineTask.Exception).Message;
			engineDone = true;
			return EngineLoop.Frame >= engineReadyFrame;
		}

		bool IEngineWait.EngineDone { get { return EngineCheck(); } }

		public bool isDone { get { return EngineCheck(); } }
		/// <summary>
		/// Only ever 0 or 1 here, unlike Unity, which reports fractions while a download runs.
		/// </summary>
		public float progress { get { return EngineCheck() ? 1f : 0f; } }
		public string error { get { EngineCheck(); return engineError; } }
		public byte[] bytes { get { return EngineCheck() ? engineBytes : new byte[0]; } }
		public string data { get { return Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle {
			get {
				if (!EngineCheck() || engineError != null) return null;
				if (!engineBundleRead) {
					engineBundleRead = true;
					engineBundle = BundleFormat.Parse(data, engineUrl);
				}
				return engineBundle;
			}
		}

		public Texture2D texture {
			get {
				int w, h;
				if (!EngineCheck() || !BundleFormat.PngSize(engineBytes, out w, out h)) w = h = 8;
				return new Texture2D(w, h);
			}
		}

		public void Dispose()
		{
			if (engineCancel != null && !engineDone) engineCancel.Cancel();
		}
	}
}
