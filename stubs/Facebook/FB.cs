// Stand-in of the Facebook SDK (Facebook.Unity), a sign-in service: the signed-in user and the friends come
// from environment variables (FB_USER_ID, FB_USER_NAME, FB_USER_GENDER, FB_USER_AGE such as 18-24 or 21+,
// FB_USER_EMAIL, FB_FRIENDS as ids joined with commas); gender, age and email left unset are left out of the
// profile. Log-in fails with an error when no user is set, and lasts for the run. Events and app requests are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult {}

	public interface ILoginResult : IResult
	{
		bool Cancelled { get; }
	}

	class Result : IGraphResult, ILoginResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		/// <summary>
		/// Cancelled is fixed at false in this stub, so a log-in never reports a cancel, unlike the
		/// Facebook SDK, where a user who closes the log-in dialog gives Cancelled true.
		/// </summary>
		public bool Cancelled => false;
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken;
		public IEnumerable<string> Permissions;
	}

	public static class FB
	{
		public static Action<string> onEvent = s => Console.WriteLine("[facebook] " + s);
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		static string env(string name) => Environment.GetEnvironmentVariable(name) ?? string.Empty;

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		/// <summary>
		/// ActivateApp does nothing in this stub, while the Facebook SDK logs an app activation
		/// event.
		/// </summary>
		public static void ActivateApp() {}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => logIn(permissions, callback);

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => logIn(permissions, callback);

		static void logIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (env("FB_USER_ID") == string.Empty) {
				callback(new Result { Error = "No Facebook user is set on this machine" });
				return;
			}
			IEnumerable<string> had = AccessToken.CurrentAccessToken?.Permissions ?? new string[0];
			AccessToken.CurrentAccessToken = new AccessToken { Permissions = had.Union(permissions).ToList() };
			callback(new Result());
		}

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		/// <summary>
		/// In this stub API answers only a few paths from environment variables and ignores the
		/// query string after the path, while the Facebook SDK sends the request to the Graph API.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
		{
			Result r = new Result();
			string path = query.Split('?')[0];
			if (!IsLoggedIn) {
				r.Error = "Not logged in";
			} else if (path == "me") {
				r.ResultDictionary["id"] = env("FB_USER_ID");
				r.ResultDictionary["first_name"] = env("FB_USER_NAME");
				if (env("FB_USER_GENDER") != string.Empty) r.ResultDictionary["gender"] = env("FB_USER_GENDER");
				if (env("FB_USER_EMAIL") != string.Empty) r.ResultDictionary["email"] = env("FB_USER_EMAIL");
				string[] age = env("FB_USER_AGE").Replace("+", "").Split('-');
				var range = new Dictionary<string, object>();
				if (age[0] != string.Empty) range["min"] = age[0];
				if (age.Length > 1) range["max"] = age[1];
				if (range.Count > 0) r.ResultDictionary["age_range"] = range;
			} else if (path == "me/friends") {
				r.ResultDictionary["data"] = env("FB_FRIENDS").Split(',', StringSplitOptions.RemoveEmptyEntries)
					.Select(id => (object)new Dictionary<string, object> { ["id"] = id }).ToList();
			} else if (path.EndsWith("/picture")) {
				r.ResultDictionary["data"] = new Dictionary<string, object> { ["url"] = new Uri(picture()).AbsoluteUri };
			} else if (path == "me/photos" && method == HttpMethod.POST && formData?.data != null) {
				onEvent("photo posted: " + formData.fileName + ", " + formData.data.Length + " bytes");
				r.ResultDictionary["id"] = Guid.NewGuid().ToString("N");
			} else {
				r.Error = "Unsupported request " + query;
			}
			callback(r);
		}

		// A blank 32 by 32 bitmap, written once.
		static string picture()
		{
			string file = Path.Combine(Path.GetTempPath(), "fb-blank-avatar.bmp");
			if (!File.Exists(file)) {
				byte[] b = new byte[54 + 32 * 32 * 3];
				b[0] = (byte)'B';
				b[1] = (byte)'M';
				BitConverter.GetBytes(b.Length).CopyTo(b, 2);
				b[10] = 54;
				b[14] = 40;
				b[18] = 32;
				b[22] = 32;
				b[26] = 1;
				b[28] = 24;
				for (int i = 54; i < b.Length; i++) b[i] = 255;
				File.WriteAllBytes(file, b);
			}
			return file;
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title) => onEvent("app request to " + string.Join(",", to) + ": " + message);

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
			onEvent("event " + logEvent + (parameters == null ? "" : " " + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value))));
	}
}
