using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using ReaderUtils;
using RestSharp;

namespace BLSoft
{
    /// <summary>
    /// A client of the Flow server at url (host[:port]/path, http when no scheme is given).
    /// </summary>
    public class FlowConnect
    {
        private readonly string url;

        public FlowConnect(string url)
        {
            this.url = (url.Contains("://") ? url : "http://" + url).TrimEnd('/');
        }

        /// <summary>
        /// The preferences the server answers at url/preferences, a JSON object of names and
        /// values. When nothing or something bad answers they are empty and the reason is logged.
        /// </summary>
        public FlowPreferences GetPreferences()
        {
            FlowPreferences prefs = new FlowPreferences();
            try
            {
                RestClient client = new RestClient(url + "/preferences");
                client.Timeout = 5000;
                IRestResponse response = client.Execute(new RestRequest(Method.GET));
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception(response.ErrorMessage ?? response.StatusDescription);
                prefs.values = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content) ?? prefs.values;
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, "Could not get the Flow preferences from " + url + ": " + ex.Message);
            }
            return prefs;
        }
    }

    public class FlowPreferences
    {
        internal Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The value of key, or "" when the server did not give it.
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : "";
        }
    }
}
