using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace BelbeVo.Helpers
{
    public static class ToolsHelper
    {
        public enum TypeDownload
        {
            Get,
            Post
        }

        /// <summary>
        /// What a DownloadData call reports through its events.
        /// </summary>
        public enum TypeEvent
        {
            Error_NoNetwork,
            SuccessForced,
            ErrorForced_NoData,
            Error_NoNetwork_NoFile,
            Warning_NoNetwork_ReadFileSuccess,
            Error_NoNetwork_NoReadFile,
            SuccessClassic_NewData,
            ErrorClassic_NoData,
            Warning_NoDataMAJ_ReadFileSuccess,
            SuccessClassic_Local,
            Error_NoTicksMAJ_NoReadFile
        }

        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// GET url, or POST param to it; null when the site can't be reached.
        /// </summary>
        public static Task<HttpResponseMessage> DownloadFlux(TypeDownload typeDownload, string url, StringContent param)
        {
            return Send(new HttpRequestMessage(), typeDownload, url, param);
        }

        /// <summary>
        /// As DownloadFlux, through the given request (its headers) when there is one.
        /// </summary>
        public static Task<HttpResponseMessage> UploadFlux(TypeDownload typeDownload, string url, StringContent param, HttpRequestMessage request)
        {
            return Send(request ?? new HttpRequestMessage(), typeDownload, url, param);
        }

        static async Task<HttpResponseMessage> Send(HttpRequestMessage request, TypeDownload typeDownload, string url, StringContent param)
        {
            request.RequestUri = new Uri(BelbeVo.DataHelper.ServerUrl(url));
            request.Method = typeDownload == TypeDownload.Post ? HttpMethod.Post : HttpMethod.Get;
            if (typeDownload == TypeDownload.Post) request.Content = param;
            try
            {
                return await client.SendAsync(request);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return null;
            }
        }

        public static long ConvertDateTimeToTicks(DateTime date)
        {
            return date.ToUniversalTime().Ticks;
        }

        public static DateTime ConvertTicksToDateTime(long ticks)
        {
            return new DateTime(ticks, DateTimeKind.Utc);
        }

        /// <summary>
        /// True when the permission is granted, asking the user for it if it is not yet.
        /// </summary>
        public static async Task<bool> CheckPermissions(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                status = results[permission];
            }
            return status == PermissionStatus.Granted;
        }
    }
}
