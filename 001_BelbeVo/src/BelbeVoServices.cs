using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BelbeVo.Helpers;

namespace BelbeVo
{
    /// <summary>
    /// The signed-in member's calls to the web site: favourite club, favourite courses, profile
    /// photo. Each answer is null when the site can't be reached or refuses the call.
    /// </summary>
    public static class BelbeVoServices
    {
        const string Site = "https://www.belbevo.example/fr/flux/";

        public class Reponse
        {
            /// <summary>"true" or "false".</summary>
            public string response { get; set; }
        }

        /// <summary>
        /// Makes the club the member's favourite; an empty id removes it.
        /// </summary>
        public static async Task<Reponse> SendUpdateFavorite(string filiales_id, string email)
        {
            return Lire(await DataHelper.DownloadPageAsync3(true, Site + "favori/index.html?email=" + Uri.EscapeDataString(email) + "&filiales_id=" + filiales_id));
        }

        /// <summary>
        /// Whether the course is among the member's favourites.
        /// </summary>
        public static async Task<Reponse> SendGetFavoriteCour(string email, string cours_id)
        {
            return Lire(await DataHelper.DownloadPageAsync3(true, Site + "favoricours/index.html?email=" + Uri.EscapeDataString(email) + "&cours_id=" + cours_id));
        }

        /// <summary>
        /// Sends the picture at path as the member's profile photo.
        /// </summary>
        public static async Task<Reponse> SendPicture2(string path)
        {
            var conf = await DataHelper.GetConf();
            var photo = new StringContent(Convert.ToBase64String(File.ReadAllBytes(path)));
            return await Envoyer(ToolsHelper.TypeDownload.Post, Site + "photo/index.html?email=" + Uri.EscapeDataString(conf.Mail), photo);
        }

        /// <summary>
        /// Deletes the member's profile photo (path is the local copy's).
        /// </summary>
        public static async Task<Reponse> Delete(string path)
        {
            var conf = await DataHelper.GetConf();
            return await Envoyer(ToolsHelper.TypeDownload.Get, Site + "photo/index.html?delete=1&email=" + Uri.EscapeDataString(conf.Mail), null);
        }

        static async Task<Reponse> Envoyer(ToolsHelper.TypeDownload type, string url, StringContent param)
        {
            try
            {
                var answer = await ToolsHelper.DownloadFlux(type, url, param);
                return Lire(await answer.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                return null;
            }
        }

        static Reponse Lire(string json)
        {
            var reponse = string.IsNullOrEmpty(json) ? null : DataHelper.ConvertJSON4<Reponse>(json);
            return reponse?.response == "true" ? reponse : null;
        }
    }
}
