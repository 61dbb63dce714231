/*
 * Formats a string array as CSV through a lazily created shared instance and the inherited Get
 * call.
 */
using UnityEngine;

namespace ZendeskSDK
{
    public class ZDKStringUtil : ZDKBaseComponent {

		static private ZDKStringUtil _instance;

		public ZDKStringUtil() {

		}

		/// <summary>
		/// Creates the instance on the first call and returns the same one afterwards.
		/// </summary>
		static ZDKStringUtil instance() {

			if (_instance != null) {
				return _instance;
			}

			_instance = new ZDKStringUtil();
			return _instance;
		}

		/// <summary>
		/// A null array returns an empty string before the instance is created.
		/// </summary>
		public static string CsvStringFromArray(string[] strings) {

			if (strings == null) {
				return string.Empty;
			}

			return instance().Get<string>("csvStringFromArray", strings, strings.Length);
		}
	}
}
