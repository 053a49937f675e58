/*
 * Fetches lookup lists from the API as JSON and returns just the item array from each response.
 * Each call first sets content type and app id headers on the service, then awaits GET and parses
 * the text with JsonUtility.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class ListService : WebService
    {
        public async Task<ListItem[]> GetListAsync(string url)
        {
            // Headers are set on the service itself before each GET, so the following request
            // carries them.
            this.SetRequestHeader(
                RequestQueries.HEADER_CONTENT_TYPE,
                RequestQueries.CONTENT_TYPE_JSON
            );
            this.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);


            ListResponse listResponse = JsonUtility.FromJson<ListResponse>(await GET(url));
            // Only the items are returned; the rest of the response wrapper is dropped.
            return listResponse.payload.list.listItems;
            
        }

        public async Task<ListItem[]> GetFirmTypeAsync()
        {
           

            this.SetRequestHeader(
                RequestQueries.HEADER_CONTENT_TYPE,
                RequestQueries.CONTENT_TYPE_JSON
            );
            this.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            // Firm types use their own response type and a fixed API path instead of a
            // caller-supplied URL.
            FirmTypeResponse response = JsonUtility.FromJson<FirmTypeResponse>(await GET(ApiConfig.API_LIST_FIRM_TYPES));
            return response.payload.list.firmTypes;
           
        }

    }
}
