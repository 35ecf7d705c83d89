using System;
using System.Globalization;
using System.Web;
using SolbeNex.Exchange.Properties;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// The class <see cref="T:SolbeNex.Exchange.WebDav.HttpPathUtility" /> provides functions to convert URLs.
	/// </summary>
	internal static class HttpPathUtility
	{
		#region methods

		public static Uri GetUrlForRelativeName(Uri parentUrl, string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			name = name.Normalize();
			name = name.Replace("/", "_x002F_");
			name = HttpUtility.UrlEncodeUnicode(name);
			name = name.Replace("+", "%20");

			string s = parentUrl.ToString();
			if(!s.EndsWith("/"))
			{
				s += "/";
			}
			s += name;

			return new Uri(s);
		}

		/// <summary>
		/// Converts the given path into a URL that references the current server.
		/// </summary>
		/// <param name="path">The path to convert.</param>
		/// <param name="connection">The <see cref="T:SolbeNex.Exchange.IConnection" /> to determine the server from.</param>
		/// <returns>The resulting URL.</returns>
		public static Uri CreateFullQualifiedUrl(string path, Connection connection)
		{
			if(connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			
			Uri uri = new Uri(path, UriKind.RelativeOrAbsolute);
			if(uri.IsAbsoluteUri)
			{
				return uri;
			}

			if(string.IsNullOrEmpty(connection.DefaultExchangeServerName))
			{
				throw new DefaultExchangeServerNotSpecifiedException(string.Format(CultureInfo.CurrentCulture,
					Resources.DefaultExchangeServerNotSpecifiedExceptionCannotConstructPath, path));
			}
			return new UriBuilder { Scheme = Uri.UriSchemeHttp, Host = connection.DefaultExchangeServerName, Path = path }.Uri;
		}

		/// <summary>
		/// Gets the name of the file or folder referenced by the given URL.
		/// </summary>
		/// <param name="address">The URL to get the folder or file name from.</param>
		/// <returns>The name of the file or folder.</returns>
		public static string GetFileOrFolderName(Uri address)
		{
			if(address == null)
			{
				throw new ArgumentNullException("address");
			}

			string name = address.LocalPath;
			if(name.EndsWith("/"))
			{
				name = name.Substring(0, name.Length - 1);
			}
			int index = name.LastIndexOf("/");
			if(index != -1)
			{
				name = name.Substring(index + 1);
			}

			// decode unsafe characters
			name = name.Replace("_x002F_", "/");

			// decode arbitrary characters
			name = name.Replace("_xF8FF_", "/");

			return name;
		}

		/// <summary>
		/// Compares the two given URLs.
		/// </summary>
		/// <param name="a">Compare operand.</param>
		/// <param name="b">Compare operand.</param>
		/// <returns>Returns true if both URLs have the same value, false otherwise.</returns>
		public static bool CompareUrls(Uri a, Uri b)
		{
			// fastest check: same reference
			if(a == b)
			{
				return true;
			}
			// second fastest check: check for null
			if(a == null)
			{
				return false;
			}
			if(b == null)
			{
				return false;
			}

			return SanitizeAddress(a) == SanitizeAddress(b);
		}

		/// <summary>
		/// Sanitize URL by removing trailing slashes.
		/// </summary>
		/// <param name="address">The address to sanitize.</param>
		/// <returns>The sanitized address.</returns>
		private static Uri SanitizeAddress(Uri address)
		{
			UriBuilder builder = new UriBuilder(address);
			if(builder.Path.EndsWith("/"))
			{
				builder.Path = builder.Path.Substring(0, builder.Path.Length - 1);
			}
			return builder.Uri;
		}

		#endregion methods
	}
}
