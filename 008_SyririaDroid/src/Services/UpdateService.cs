#region References

using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Module.Core.Services;
using Xamarin.Essentials;

#endregion

namespace Syriria.Droid.Services
{
	public class UpdateService : IUpdateService
	{
		private string _versionName;
		public string VersionName
		{
			get
			{
				if (string.IsNullOrEmpty(_versionName))
				{
					_versionName = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
				}

				return _versionName;
			}
		}

		private string _versionCode;
		public string VersionCode
		{
			get
			{
				if (string.IsNullOrEmpty(_versionCode))
				{
					_versionCode = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionCode.ToString();
				}

				return _versionCode;
			}
		}

		/// <summary>
		/// Returns true when the installed version is at least the version listed in the store.
		/// </summary>
		public async Task<bool> CheckVersion()
		{
			var appName = VersionName;

			if (string.IsNullOrWhiteSpace(appName))
			{
				throw new ArgumentNullException("appName");
			}

			var version = string.Empty;

			var url = "https://play.google.com/store/apps/details?id=" + Application.Context.PackageName + "&hl=en";
			using var request = new HttpRequestMessage(HttpMethod.Get, url);
			
			request.Headers.TryAddWithoutValidation("Accept", "text/html");
			request.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.2; WOW64; rv:19.0) Gecko/20100101 Firefox/19.0");
			request.Headers.TryAddWithoutValidation("Accept-Charset", "ISO-8859-1");

			using var handler = new HttpClientHandler();
			using var client = new HttpClient(handler);
			using var responseMsg = await client.SendAsync(request);

			if (!responseMsg.IsSuccessStatusCode)
			{
				throw new Exception("Error connecting to the Play Store. Url=" + url + ".");
			}

			try
			{
				var content = responseMsg.Content == null ? null : await responseMsg.Content.ReadAsStringAsync();
				// Takes the first run of one to three digits, a dot, one to three digits, then an
				// optional dot and up to three more digits, found between that span marker and its
				// closing tag.
				var rVersion = new Regex(@"(?<=""htlgb"">)(\d{1,3}\.\d{1,3}\.{0,1}\d{0,3})(?=<\/span>)", RegexOptions.Compiled);
				var vMatches = rVersion.Matches(content);

				// If for any reason there is no match, or we happen to have no match on the page,
				// provide an Unknown value, so that it's not a null
				var reviseVersion = vMatches.Count > 0 ? vMatches[0].Value : "Unknown";
				// When nothing matched, version stays empty.
				if (reviseVersion != "Unknown")
				{
					version = reviseVersion;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Error parsing content from the Play Store. Url=" + url + ".", ex);
			}

			// With no version found on the store page there is nothing newer to report.
			if (string.IsNullOrEmpty(version))
			{
				return true;
			}

			var publishVersion = ToVersion(version);
			var appVersion = ToVersion(appName);

			if (appVersion >= publishVersion)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The leading dot-separated numbers of a version name, compared number by number, a missing
		/// one counting as 0: "1.2" reads as 1.2.0.0, "1.2.10" is newer than "1.2.9", and
		/// "1.2.3-beta" reads as 1.2.3.0.
		/// </summary>
		private static Version ToVersion(string name)
		{
			var numbers = (Regex.Match(name, @"^\d+(\.\d+){0,3}").Value + ".0.0.0").Split('.');
			return new Version(int.Parse(numbers[0]), int.Parse(numbers[1]), int.Parse(numbers[2]), int.Parse(numbers[3]));
		}

		public async Task OpenStore()
		{
			try
			{				
				await Launcher.OpenAsync(new Uri($"market://details?id={Application.Context.PackageName}"));
			}
			catch (ActivityNotFoundException)
			{
				await Launcher.OpenAsync(new Uri($"http://play.google.com/store/apps/details?id={Application.Context.PackageName}"));
			}
		}
	}
}
