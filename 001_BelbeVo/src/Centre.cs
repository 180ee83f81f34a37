using System.Collections.Generic;
using System.Globalization;
using BelbeVo.Class;
using Newtonsoft.Json.Linq;

namespace BelbeVo
{
    /// <summary>
    /// A club of the centres feed: the Filiale record, with what the pages show of it.
    /// </summary>
    public class Centre : Filiale
    {
        /// <summary>
        /// Whether the club's notification topic is subscribed (set by the alerts page).
        /// </summary>
        public bool Notification { get; set; }

        public string CPVille
        {
            get { return filiales_codepostal + " " + filiales_ville; }
        }

        public string filiales_horaires_fr
        {
            get { return filiales_translation?.fr?.filiales_horaires; }
        }

        public double GetLatitude
        {
            get { return ParseCoordinate(filiales_latitude); }
        }

        public double GetLongitude
        {
            get { return ParseCoordinate(filiales_longitude); }
        }

        /// <summary>
        /// Addresses of the club's photos (filiales_image holds their paths), sized for the screen.
        /// </summary>
        public List<string> GetPhotos
        {
            get
            {
                var photos = new List<string>();
                if (filiales_image is JArray paths)
                {
                    foreach (var path in paths)
                    {
                        photos.Add(DataHelper.Thumbnailizer(path.ToString(), 480));
                    }
                }
                return photos;
            }
        }

        static double ParseCoordinate(string value)
        {
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double coordinate);
            return coordinate;
        }
    }
}
