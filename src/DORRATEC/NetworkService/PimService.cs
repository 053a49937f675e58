/*
 * Publishes a series draft by POSTing a fixed publish body to that draft's publish URL. The call
 * sends content type, app id and token headers, logs the raw reply and returns it as text.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace DORRATEC.NetworkService
{
    public class PimService : WebService
    {
        public async Task<string> PublishSeriesAsync(string token, string seriesToPublish)
        {
            this.SetRequestHeader(
                RequestQueries.HEADER_CONTENT_TYPE,
                RequestQueries.CONTENT_TYPE_JSON
            );
            this.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            this.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The draft URL template is filled with the series value, and "/publish" is added to
            // the end.
            string uri = string.Format(ApiConfig.API_PIM_SERIES_DRAFT, seriesToPublish) + "/publish";
            var body = RequestQueries.PublishSeriesQuery;
            string responseText = await POST(uri, body);
            Debug.Log("<color=#1255CA>PUBLISHED SERIES:</color> " + responseText);

            return responseText;
        }

    }
}
