/*
 * Lists, creates and uploads themes under api/store. Each request carries the stored token and the
 * theme editor's application id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using Newtonsoft.Json;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class StoreClient : ApiClientBase
    {
        internal StoreClient() { }

        internal override string Resource => "api/store";

        public async Task<ApiResponse<List<Theme>>> GetThemes()
        {
            var request = CreateRequest("themes");
            request.IncludeToken();
            request.IncludeThemeEditor();
            return await GetResponse<List<Theme>>(request);
        }

        public async Task<ApiResponse<ThemeVersion>> CreateTheme(string name, string description, Version version)
        {
            var request = CreateRequest("create", Method.POST);
            request.IncludeToken();
            request.IncludeThemeEditor();
            request.AddQueryParameter("themeName", name);
            request.AddQueryParameter("description", description);
            // Version.ToString gives the dotted form, for example 1.2.0. A null version throws
            // here, before GetResponse runs, so the caller gets a faulted task instead of an error
            // response.
            request.AddQueryParameter("version", version.ToString());
            return await GetResponse<ThemeVersion>(request);
        }

        public async Task<ApiResponse> UploadThemeFile(ThemeFile themeFile, byte[] bytes)
        {
            var request = CreateRequest("upload", Method.POST);
            request.IncludeToken();
            request.IncludeThemeEditor();
            // The ThemeFile metadata goes as JSON text in a body parameter named themeFileJson,
            // and the raw bytes go as a file named bytes with the octet-stream content type.
            var json = JsonConvert.SerializeObject(themeFile);
            request.AddParameter("themeFileJson", json, ParameterType.RequestBody);
            request.AddFile("bytes", bytes, "bytes", "application/octet-stream");
            return await GetResponse(request);
        }
    }
}
