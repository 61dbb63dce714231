/*
 * Describes a GET or POST request. Fields are stored for the query string and, for POST, also put
 * into a WWWForm. GetWWW turns the request into a Unity WWW download. ToString lists the URL and
 * the fields, and it is what UrlLoader logs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Utils.Network
{
    public class UrlRequest
    {
        private readonly string _url;
        private readonly UrlRequestMethod _method;
        private readonly Dictionary<string, string> _parameters;
        private readonly WWWForm _form;

        public UrlRequest(string url, UrlRequestMethod method = UrlRequestMethod.GET)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url must be a valid string");
            }
            if (url.Contains("#"))
            {
                throw new ArgumentException("url must not contain ? or # symbols");
            }
            _url = url;
            _method = method;
            _parameters = new Dictionary<string, string>();
            // The form exists only for POST; for any other method _form stays null.
            if (method == UrlRequestMethod.POST)
            {
                _form = new WWWForm();
            }
        }

        public void AddField(string fieldName, string value)
        {
            // Field names are dictionary keys, so adding the same name twice throws.
            _parameters.Add(fieldName, value);
            if (_method == UrlRequestMethod.POST)
            {
                _form.AddField(fieldName, value);
            }
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            // Binary data goes only into the form, so it never appears in the query string or in
            // ToString.
            if (_method == UrlRequestMethod.GET)
            {
                throw new InvalidOperationException("GET request cannot contain binary data");
            }
            _form.AddBinaryData(fieldName, contents, fileName, mimeType);
        }

        public string Url
        {
            get
            {
                return _url;
            }
        }

        public UrlRequestMethod Method
        {
            get
            {
                return _method;
            }
        }

        public WWW GetWWW()
        {
            if (_method == UrlRequestMethod.GET)
            {
                var builder = new StringBuilder(_url);
                // With no fields the URL is used unchanged, without a trailing '?'.
                if (_parameters.Count > 0)
                {
                    builder.Append("?");
                    foreach (var pair in _parameters)
                    {
                        // Values are percent-escaped, and every pair begins with &, so
                        // two fields give url?&a=1&b=2.
                        builder.Append(string.Format("&{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value ?? string.Empty)));
                    }
                }
                return new WWW(builder.ToString());
            }
            // Every non-GET request is sent with the form, which carries both the added fields and
            // any binary data.
            return new WWW(_url, _form);
        }

        public override string ToString()
        {
            var builder = new StringBuilder(string.Format("url: {0}\n", _url));
            foreach (var pair in _parameters)
            {
                // Values are printed unescaped here, unlike in GetWWW.
                builder.Append(string.Format("{0} = {1}\n", pair.Key, pair.Value));
            }
            return builder.ToString();
        }
    }
}
