/*
 * Fetches remote data over HTTP and, for one mode, keeps a local cached copy, reporting every
 * outcome through events instead of return values. The three operations are async void, so a
 * caller cannot await them and must subscribe to the error, success and warning events before
 * calling. Each event carries a ResultArgs holding the data bytes or null, two French texts and a
 * ToolsHelper.TypeEvent. The network check comes first in each operation, then ToolsHelper sends
 * the request. The cached mode also reads, deletes and writes cache files through the ISaveAndLoad
 * service resolved from the Xamarin.Forms DependencyService.
 */
using System;
using System.Net.Http;
using System.Linq;
using HtmlAgilityPack;
using System.Net.NetworkInformation;
using Xamarin.Forms;

namespace BelbeVo.Helpers
{
    public static class DataHelper
    {
        #region TELECHARGEMENT DES DONNEES

        public class DownloadData
        {
            /// <summary>
            /// Errors, successes and warnings are reported only through these three events. One
            /// call can raise more than one of them, for example an error followed by a warning
            /// when the network is down.
            /// </summary>
            public event DownloadErrorHandler OnDownloadError;
            public event DownloadSuccessHandler OnDownloadSuccess;
            public event DownloadWarningHandler OnDownloadWarning;

            public string filePath = @"C:\Dossiers\TestsEvents\TestFiles\";

            /// <summary>
            /// All three delegates share the same signature. Handlers tell outcomes apart through
            /// the TypeEvent inside ResultArgs, and through which event fired.
            /// </summary>
            public delegate void DownloadErrorHandler(object myObject, ResultArgs myArgs);
            public delegate void DownloadSuccessHandler(object myObject, ResultArgs myArgs);
            public delegate void DownloadWarningHandler(object myObject, ResultArgs myArgs);
                        
            //Nous téléchargeons le flux forcé
            public async void DownloadForced(ToolsHelper.TypeDownload typeDownload, string url, StringContent param) //Reconstruction du contenu
            {
                // Any exception thrown after the network check, including one from the request or
                // from reading the body, lands in the catch below. It raises the same
                // ErrorForced_NoData error as a failed status code, so a handler cannot tell the
                // two cases apart.
                try
                {
                    //Réseau isInternetOnLine
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        ResultArgs myArgs = new ResultArgs(null, "Réseau indisponible!", "Veuillez-vous connecter à internet", ToolsHelper.TypeEvent.Error_NoNetwork);
                        OnDownloadError(this, myArgs);
                        return;//Output
                    }

                    HttpResponseMessage response = await ToolsHelper.DownloadFlux(typeDownload, url, param);
                    if (response.IsSuccessStatusCode)
                    {
                        // The whole response body is read as bytes and handed to the success
                        // handler. Nothing is written to the cache in this mode.
                        ResultArgs myArgs = new ResultArgs(await response.Content.ReadAsByteArrayAsync(), "Récupération des données réussie!", "Données bien récupérées", ToolsHelper.TypeEvent.SuccessForced);
                        OnDownloadSuccess(this, myArgs);
                        return;//Output
                    }
                    else
                    {
                        ResultArgs myArgs = new ResultArgs(null, "Téléchargement impossible!", "Problème de réception des données", ToolsHelper.TypeEvent.ErrorForced_NoData);
                        OnDownloadError(this, myArgs);
                        return;//Output
                    }
                }
                catch (Exception e1)
                {
                    ResultArgs myArgs = new ResultArgs(null, "Téléchargement impossible!", "Problème de réception des données", ToolsHelper.TypeEvent.ErrorForced_NoData);
                    OnDownloadError(this, myArgs);
                    return;//Output             
                }
            }

            //Nous téléchargeons le flux avec le cache
            public async void DownloadClassic(ToolsHelper.TypeDownload typeDownload, string url, StringContent param, string cacheID) //Construction de url et param, puis informations
            {
                // Exceptions raised outside the inner freshness block land in the outer catch and
                // end the call without raising any event. This covers resolving the service,
                // hashing and the first-download branch.
                try
                {
                    //Nous cherchons en local s'il existe un fichier à télécharger
                    ISaveAndLoad saveAndLoad = DependencyService.Get<ISaveAndLoad>();
                    // The cache key is the MD5 hash of cacheID followed by "[". Saved files extend
                    // it to the form hash[ticks].tmp, so the same prefix finds the file again on
                    // later calls.
                    string myNameSaveFile = MD5Core.GetHashString(cacheID) + "[";
                    string fileForData = saveAndLoad.FindFileName(myNameSaveFile);
                    // A null lookup result is turned into an empty string, so the checks below
                    // only need IsNullOrEmpty.
                    if (null == fileForData) fileForData = ""; //pour la suite, suivant les 3 possibilités

                    //On ne vérifie pas l'existence de 3 fichiers .tmp avec le même hash
                    //Il n'y aura toujours qu'un seul fichier et non plus 3

                    ResultArgs myArgs;

                    #region Réseau non disponible

                    //Si le réseau n'est pas disponible, on verra s'il y a un fichier de données locales
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        // When the network is down, this error is raised in every case. One of the
                        // two outcomes below then follows as a second event.
                        myArgs = new ResultArgs(null, "Réseau indisponible !", "Veuillez-vous connecter à internet", ToolsHelper.TypeEvent.Error_NoNetwork);
                        OnDownloadError(this, myArgs);

                        //Puis quel qu'il soit, nous revoyons ce que nous avons en local ou une erreur
                        if (string.IsNullOrEmpty(fileForData))
                        {
                            myArgs = new ResultArgs(null, "Aucune donnée locale !", "Veuillez-vous connecter à internet pour récupérer des données", ToolsHelper.TypeEvent.Error_NoNetwork_NoFile);
                            OnDownloadError(this, myArgs);
                            return;//Output
                        }

                        //S'il y a un fichier pour les données
                        try
                        {
                            // The cached bytes are returned with a warning rather than a success,
                            // because their age is not checked on this path.
                            myArgs = new ResultArgs(await saveAndLoad.LoadBytesAsync(fileForData), "Attention, les données ne sont peut-être pas à jour !", "Veuillez-vous connecter à internet pour vérifier si vos données sont à jour", ToolsHelper.TypeEvent.Warning_NoNetwork_ReadFileSuccess);
                            OnDownloadWarning(this, myArgs);
                            return;//Output
                        }
                        catch (Exception e1)
                        {
                            myArgs = new ResultArgs(null, "Problème lors de la lecture du fichier locale de données !", "Veuillez-vous connecter à internet pour récupérer un nouveau fichier de données", ToolsHelper.TypeEvent.Error_NoNetwork_NoReadFile);
                            OnDownloadError(this, myArgs);
                            return;//Output
                        }
                    }

                    #endregion

                    //Réseau disponible
                    else
                    {
                        #region Pas de fichier local
                        //S'il n'y a pas de fichier et que le réseau est disponible, on télécharge le flux
                        if (string.IsNullOrEmpty(fileForData))
                        {
                            // With no cache file present, the data is downloaded. Only a non-null,
                            // successful response counts as success.
                            HttpResponseMessage response = await ToolsHelper.DownloadFlux(typeDownload, url, param);
                            if (null != response && response.IsSuccessStatusCode)
                            {
                                myArgs = new ResultArgs(await response.Content.ReadAsByteArrayAsync(), "Récupération des données réussie!", "Données bien récupérées", ToolsHelper.TypeEvent.SuccessClassic_NewData);
                                OnDownloadSuccess(this, myArgs);

                                // The new file name appends the current UTC time as ticks and a
                                // closing "].tmp". For example, a prefix of h[ and ticks of 12345
                                // give h[12345].tmp. The success event fires before the save
                                // completes.
                                myNameSaveFile += ToolsHelper.ConvertDateTimeToTicks(DateTime.UtcNow).ToString() + "].tmp";
                                await saveAndLoad.SaveBytesAsync(myNameSaveFile, myArgs.Result);
                                return;//Output
                            }
                            else
                            {
                                myArgs = new ResultArgs(null, "Téléchargement impossible!", "Problème de réception des données", ToolsHelper.TypeEvent.ErrorClassic_NoData);
                                OnDownloadError(this, myArgs);
                                return;//Output
                            }
                        }
                        #endregion

                        #region S'il y a un fichier de sauvegarde : On vérifie le temps mémorisé dans le nom du fichier
                        // Any exception inside this block is swallowed by the empty catch, and
                        // execution falls through to the error-and-redownload path below. This
                        // includes the local load, the delete, or the save after a success was
                        // already raised.
                        try
                        {
                            //On récupère le temps d'écriture du fichier
                            long myDateContained = 0;
                            // The file name is split on both brackets with empty entries removed.
                            // For example, h[12345].tmp gives "h", "12345" and ".tmp", and index 1
                            // holds the ticks. With two parts or fewer, or an unparsable value,
                            // myDateContained stays 0.
                            string[] myDateAndNameFile = fileForData.Split(new[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                            if (null != myDateAndNameFile && myDateAndNameFile.Count() > 2)
                                long.TryParse(myDateAndNameFile[1], out myDateContained);

                            // The stored ticks are converted back to a date so they can be
                            // compared with the current UTC time.
                            var mydate = ToolsHelper.ConvertTicksToDateTime(myDateContained);

                            //On vérifie si cela fait assez longtemps que nous n'avons pas récupéré les données
                            if (DateTime.UtcNow > mydate.AddMinutes((double)5))//5 Minutes
                            {
                                // On a successful refresh, the old file is deleted before the new
                                // one is saved. This keeps a single file per hash prefix.
                                HttpResponseMessage response = await ToolsHelper.DownloadFlux(typeDownload, url, param);
                                if (null != response && response.IsSuccessStatusCode)
                                {
                                    myArgs = new ResultArgs(await response.Content.ReadAsByteArrayAsync(), "Récupération des données réussie!", "Données bien récupérées", ToolsHelper.TypeEvent.SuccessClassic_NewData);
                                    OnDownloadSuccess(this, myArgs);

                                    //Nous supprimons le fichier du répertoire
                                    saveAndLoad.DeleteFile(fileForData);

                                    //Sauvegarde du fichier sous le nouveau format
                                    myNameSaveFile += ToolsHelper.ConvertDateTimeToTicks(DateTime.UtcNow).ToString() + "].tmp";
                                    await saveAndLoad.SaveBytesAsync(myNameSaveFile, myArgs.Result);
                                }
                                else
                                {
                                    // If the refresh fails, the stale local copy is returned with
                                    // a warning instead of an error.
                                    byte[] myBytes3 = await saveAndLoad.LoadBytesAsync(fileForData);
                                    myArgs = new ResultArgs(myBytes3, "Attention, les données ne sont pas à jour!", "Suite à un problème lors de la récupération des données mises à jour, seules vos données locales sont disponibles", ToolsHelper.TypeEvent.Warning_NoDataMAJ_ReadFileSuccess);
                                    OnDownloadWarning(this, myArgs);

                                }
                                return;
                            }
                            else
                            {
                                //Sinon on retourne le fichier existant
                                byte[] myBytes2 = await saveAndLoad.LoadBytesAsync(fileForData);
                                // A fresh cache is served without any network request, and is
                                // reported as a success of type SuccessClassic_Local.
                                myArgs = new ResultArgs(myBytes2, "Récupération des données réussie!", "Données locales à jour", ToolsHelper.TypeEvent.SuccessClassic_Local);
                                OnDownloadSuccess(this, myArgs);
                                return;
                            }
                        }
                        catch { }

                        //nous renvoyons l'erreur ou nous tentons de télécharger systématiquement
                        myArgs = new ResultArgs(null, "Problème lors de la lecture du fichier locale de données !", "Téléchargement des données en cours", ToolsHelper.TypeEvent.Error_NoTicksMAJ_NoReadFile);
                        OnDownloadError(this, myArgs);

                        HttpResponseMessage response2 = await ToolsHelper.DownloadFlux(typeDownload, url, param);
                        if (null != response2 && response2.IsSuccessStatusCode)
                        {
                            myArgs = new ResultArgs(await response2.Content.ReadAsByteArrayAsync(), "Récupération des données réussie!", "Données bien récupérées", ToolsHelper.TypeEvent.SuccessClassic_NewData);
                            OnDownloadSuccess(this, myArgs);

                            // myNameSaveFile still holds only the hash prefix here, because the
                            // block above returned before appending anything. The name is
                            // therefore built the same way as in the first download.
                            myNameSaveFile += ToolsHelper.ConvertDateTimeToTicks(DateTime.UtcNow).ToString() + "].tmp";
                            await saveAndLoad.SaveBytesAsync(myNameSaveFile, myArgs.Result);
                            return;//Output
                        }
                        else
                        {
                            myArgs = new ResultArgs(null, "Téléchargement impossible!", "Problème de réception des données", ToolsHelper.TypeEvent.ErrorClassic_NoData);
                            OnDownloadError(this, myArgs);
                            return;//Output
                        }
                        #endregion
                    }

                }
                catch (Exception e2)
                {
                    return;//Output
                }
            }

            /// <summary>
            /// Uploads use the same events and event types as downloads, SuccessForced and
            /// ErrorForced_NoData. A handler shared with downloads receives upload results too.
            /// </summary>
            public async void UploadData(ToolsHelper.TypeDownload typeDownload, string url, StringContent param, HttpRequestMessage param2)
            {
                try
                {
                    //Réseau isInternetOnLine
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        ResultArgs myArgs = new ResultArgs(null, "Réseau indisponible!", "Veuillez-vous connecter à internet", ToolsHelper.TypeEvent.Error_NoNetwork);
                        OnDownloadError(this, myArgs);
                        return;//Output
                    }

                    // Both the string content and the prepared HttpRequestMessage are passed to
                    // ToolsHelper.UploadFlux, which builds and sends the request.
                    HttpResponseMessage response = await ToolsHelper.UploadFlux(typeDownload, url, param, param2);

                    // The body is read as a string here and read again as bytes for the success
                    // result below.
                    string res = await response.Content.ReadAsStringAsync();

                    // Success needs both a success status code and a reason phrase containing "ok"
                    // in any letter case. A 2xx response whose reason phrase lacks "ok" is
                    // reported as an error.
                    if (response.IsSuccessStatusCode && response.ReasonPhrase.ToLower().Contains("ok"))// nous vérifions qu'il a bien enregistré les données
                    {
                        //on réceptionne les données envoyés par la requete
                        ResultArgs myArgs = new ResultArgs(await response.Content.ReadAsByteArrayAsync(), "Envoi des données réussie!", "Données bien envoyées", ToolsHelper.TypeEvent.SuccessForced);
                        OnDownloadSuccess(this, myArgs);
                        return;//Output
                    }
                    else
                    {
                        //Le statut de l'envoi n'est pas bon
                        ResultArgs myArgs = new ResultArgs(null, "Envoi impossible!", "Problème d'envoi des données", ToolsHelper.TypeEvent.ErrorForced_NoData);
                        OnDownloadError(this, myArgs);
                        return;//Output
                    }
                }
                catch (Exception e1)
                {///La requete est impossible, il est possible que les éléments bougent
                    // Any exception from the request or from reading the response is reported with
                    // the same texts and event type as a rejected upload.
                    ResultArgs myArgs = new ResultArgs(null, "Envoi impossible!", "Problème d'envoi des données", ToolsHelper.TypeEvent.ErrorForced_NoData);
                    OnDownloadError(this, myArgs);
                    return;//Output             
                }
            }
        }

        #endregion

    }

}
