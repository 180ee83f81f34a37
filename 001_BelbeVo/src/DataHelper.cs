/*
 * Holds the static helpers that load and save a Config as XML, fetch text over HTTP (optionally
 * reading a cached file first), and turn JSON bodies into typed objects or lists in several
 * shapes. It also replaces HTML entities, does base64 conversion, builds server and thumbnail
 * addresses, and reads notification subscriptions from the application properties. Download and
 * cache access go through DependencyService's ISaveAndLoad and through ServerUrl, so every web
 * request can be pointed at another server. Most methods catch their own exceptions and return
 * null or default instead of throwing, so callers must test the result.
 */
using System;
using BelbeVo.Class;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;
using BelbeVo;

namespace BelbeVo
{
	public static class DataHelper
	{
		/// <summary>
		/// Maps each entity text or byte sequence to one character for Htmlt_to_Accent.
		/// "&amp;nbsp;" becomes a plain space, and both "&amp;rsquo;" and "&amp;#39;" become an
		/// apostrophe.
		/// </summary>
		public static Dictionary<string, char> DicoAccents = new Dictionary<string, char>()
		{
			{"&quot;", '"'},
			{"&lt;", '\x3C'},
			{"&gt;", '\x3E'},
			{"&iexcl;", '\xA1'},
			{"&cent;", '\xA2'},
			{"&pound;", '\xA3'},
			{"&curren;", '\xA4'},
			{"&yen;", '\xA5'},
			{"&brvbar;", '\xA6'},
			{"&sect;", '\xA7'},
			{"&uml;", '\xA8'},
			{"&copy;", '\xA9'},
			{"&ordf;", '\xAA'},
			{"&laquo;", '\xAB'},
			{"&not;", '\xAC'},
			{"&shy;", '\xAD'},
			{"&reg;", '\xAE'},
			{"&macr;", '\xAF'},
			{"&deg;", '\xB0'},
			{"&plusmn;", '\xB1'},
			{"&sup2;", '\xB2'},
			{"&sup3;", '\xB3'},
			{"&acute;", '\xB4'},
			{"&micro;", '\xB5'},
			{"&para;", '\xB6'},
			{"&middot;", '\xB7'},
			{"&cedil;", '\xB8'},
			{"&sup1;", '\xB9'},
			{"&ordm;", '\xBA'},
			{"&raquo;", '\xBB'},
			{"&frac14;", '\xBC'},
			{"&frac12;", '\xBD'},
			{"&frac34;", '\xBE'},
			{"&iquest;", '\xBF'},
			{"&Agrave;", '\xC0'},
			{"&Aacute;", '\xC1'},
			{"&Acirc;", '\xC2'},
			{"&Atilde;", '\xC3'},
			{"&Auml;", '\xC4'},
			{"&Aring;", '\xC5'},
			{"&AElig;", '\xC6'},
			{"&Ccedil;", '\xC7'},
			{"&Egrave;", '\xC8'},
			{"&Eacute;", '\xC9'},
			{"&Ecirc;", '\xCA'},
			{"&Euml;", '\xCB'},
			{"&Igrave;", '\xCC'},
			{"&Iacute;", '\xCD'},
			{"&Icirc;", '\xCE'},
			{"&Iuml;", '\xCF'},
			{"&ETH;", '\xD0'},
			{"&Ntilde;", '\xD1'},
			{"&Ograve;", '\xD2'},
			{"&Oacute;", '\xD3'},
			{"&Ocirc;", '\xD4'},
			{"&Otilde;", '\xD5'},
			{"&Ouml;", '\xD6'},
			{"&times;", '\xD7'},
			{"&Oslash;", '\xD8'},
			{"&Ugrave;", '\xD9'},
			{"&Uacute;", '\xDA'},
			{"&Ucirc;", '\xDB'},
			{"&Uuml;", '\xDC'},
			{"&Yacute;", '\xDD'},
			{"&THORN;", '\xDE'},
			{"&szlig;", '\xDF'},
			{"&agrave;", '\xE0'},
			{"&aacute;", '\xE1'},
			{"&acirc;", '\xE2'},
			{"&atilde;", '\xE3'},
			{"&auml;", '\xE4'},
			{"&aring;", '\xE5'},
			{"&aelig;", '\xE6'},
			{"&ccedil;", '\xE7'},
			{"&egrave;", '\xE8'},
			{"&eacute;", '\xE9'},
			{"&ecirc;", '\xEA'},
			{"&euml;", '\xEB'},
			{"&igrave;", '\xEC'},
			{"&iacute;", '\xED'},
			{"&icirc;", '\xEE'},
			{"&iuml;", '\xEF'},
			{"&eth;", '\xF0'},
			{"&ntilde;", '\xF1'},
			{"&ograve;", '\xF2'},
			{"&oacute;", '\xF3'},
			{"&ocirc;", '\xF4'},
			{"&otilde;", '\xF5'},
			{"&ouml;", '\xF6'},
			{"&divide;", '\xF7'},
			{"&oslash;", '\xF8'},
			{"&ugrave;", '\xF9'},
			{"&uacute;", '\xFA'},
			{"&ucirc;", '\xFB'},
			{"&uuml;", '\xFC'},
			{"&yacute;", '\xFD'},
			{"&thorn;", '\xFE'},
			{"&rsquo;", '\x27'},
			{"&#39;", '\x27'},
			{"&nbsp;", '\x20'},
			{"&yuml;", '\xFF'},
			{"&euro;", '€'},
			{"Ã¨", 'è'},
			{"Ã©", 'é'},
			{"Ã§", 'ç'},
			{"&trade;", '™'},
		};

		/// <summary>
		/// Reads XML text into a Config. Any failure, including null input (StringReader throws on
		/// null), yields null, which GetConf passes on.
		/// </summary>
		public static Config DeserializeToConfig(string result)
		{
			try
			{
				using (System.IO.StringReader reader = new System.IO.StringReader(result))
				{
					var serializer = new XmlSerializer(typeof(Config));
					return (Config)serializer.Deserialize(reader);
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Writes conf as XML text through an XmlWriter over a StringWriter. Serialization failures
		/// yield null.
		/// </summary>
		public static string SerializeConfig(Config conf)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(Config));
				using (var sww = new System.IO.StringWriter())
				{
					using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sww))
					{
						serializer.Serialize(writer, conf);
						return sww.ToString();
					}
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// JObject.Parse also throws when the top level is not a JSON object, so an array body
		/// gives null here as well as malformed text.
		/// </summary>
		private static Items ResultToData(string result)
		{
			try
			{
				Items maliste = JsonConvert.DeserializeObject<Items>(result);
				JObject inter = JObject.Parse(result);
				return maliste;
			}
			catch (Exception oEx)
			{
				return null;
			}
		}


		/// <summary>
		/// Unless forcedownload is set, tries the cached data.xml first and returns it as Items.
		/// Otherwise, or when the cache is missing or unparsable, it downloads url (through
		/// ServerUrl) and converts the whole body to myType. Callers may therefore receive either
		/// an Items or a myType instance.
		/// </summary>
		public static async Task<object> DownloadPageAsync2(bool forcedownload, Type myType, string url)
		{
			// Load from file
			ISaveAndLoad sl = DependencyService.Get<ISaveAndLoad>();
			if (!forcedownload)
			{
				try
				{
					string result1 = await sl.LoadTextAsync("data.xml");


					Items list = ResultToData(result1);
					if (list != null)
					{
						return list;
					}
				}
				catch { }
			}

			// Download from web site
			if (NetworkInterface.GetIsNetworkAvailable())
			{
				// Being offline, any HTTP or JSON error, or a failing cast all end in the null at
				// the bottom. GetAsync does not throw on an error status, so an error body still
				// reaches the JSON parser.
				try
				{
					using (var client = new HttpClient())
					{
						using (var response = await client.GetAsync(ServerUrl(url)))
						{
							using (HttpContent content = response.Content)
							{
								// ... Read the string.
								string result = await content.ReadAsStringAsync();
								if (result != null && result.Length >= 0)
								{
									// Records the time of the last successful read in the
									// application properties. Nothing here saves them to storage.
									Application.Current.Properties["LastDownloadDateTime"] = DateTime.Now;
									// TEST CONVERT
									object inter = JsonConvert.DeserializeObject(result);

									// A body whose top level is not a JSON object makes this cast
									// throw, so the method returns null even if the later
									// whole-body conversion would have worked.
									foreach (JToken token in ((JObject)inter).Children())
									{
										if (token is JProperty)
										{
											var prop = token as JProperty;
											object list2 = JsonConvert.DeserializeObject(prop.Value.ToString(), myType);
										}
									}
									// TEST CONVERT DONE

									// Convert from JSON
									object list = JsonConvert.DeserializeObject(result, myType);
									return list;
								}
							}
						}
					}
				}
				catch { }
			}
			return null;
		}

		/// <summary>
		/// Same download path with no cache and no conversion. It returns the raw body, or null
		/// when offline or on any failure.
		/// </summary>
		public static async Task<string> DownloadPageAsync3(bool forcedownload, string url)
		{
			ISaveAndLoad sl = DependencyService.Get<ISaveAndLoad>();

			// Download from web site
			if (NetworkInterface.GetIsNetworkAvailable())
			{
				try
				{
					using (var client = new HttpClient())
					{
						using (var response = await client.GetAsync(ServerUrl(url)))
						{
							using (HttpContent content = response.Content)
							{
								// ... Read the string.
								string result = await content.ReadAsStringAsync();
								if (result != null && result.Length >= 0)
								{
									// Stamps the download time the same way as DownloadPageAsync2.
									Application.Current.Properties["LastDownloadDateTime"] = DateTime.Now;
									return result;
								}
							}
						}
					}
				}
				catch
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Expects a JSON array of T. Malformed text yields null; the literal "null" also
		/// deserializes to null.
		/// </summary>
		public static List<T> ConvertJSON2<T>(string result)
		{
			List<T> lst = new List<T>();
			try
			{
				lst = JsonConvert.DeserializeObject<List<T>>(result);
			}
			catch (Exception oEx)
			{
				lst = null;
			}
			return lst;
		}

		/// <summary>
		/// Expects an object whose property values are each a tp, so {"a":{...},"b":{...}} gives
		/// two items in property order. For Actualite the property name becomes its id. Any failure
		/// drops the partial list and returns null.
		/// </summary>
		public static List<object> ConvertJSON(string result, Type tp)
		{
			List<object> lst = new List<object>();
			try
			{
				object inter = JsonConvert.DeserializeObject(result);

				foreach (JToken token in ((JObject)inter).Children())
				{
					if (token is JProperty)
					{
						var prop = token as JProperty;
						object list2 = JsonConvert.DeserializeObject(prop.Value.ToString(), tp);

						if (tp == typeof(Actualite))
						{
							Actualite act = (Actualite)list2;
							act.id = prop.Name;
							lst.Add(act);
						}
						else
						{
							lst.Add(list2);
						}
					}
				}
			}
			catch (Exception oEx)
			{
				lst = null;
			}
			return lst;
		}

		/// <summary>
		/// Property name and value are used the other way round from what one might expect:
		/// {"Nord":"12"} gives idCentre "12" and centreLibelle "Nord". The value's text is used, so
		/// a number or nested object is stored as its JSON text.
		/// </summary>
		public static List<CorresCentre> ConvertJSON5(string result)
		{
			List<CorresCentre> lst = new List<CorresCentre>();
			try
			{
				object inter = JsonConvert.DeserializeObject(result);

				foreach (JToken token in ((JObject)inter).Children())
				{
					if (token is JProperty)
					{
						var prop = token as JProperty;
						var cent = new CorresCentre();
						cent.idCentre = prop.Value.ToString();
						cent.centreLibelle = prop.Name;
						lst.Add(cent);
					}
				}
			}
			catch (Exception oEx)
			{
				lst = null;
			}
			return lst;
		}

		/// <summary>
		/// Always yields a one-element list holding a single Planning, or null on failure. Only the
		/// top-level "filiale" and "agenda" properties are read; others are ignored, and a missing
		/// one leaves that field unset.
		/// </summary>
		public static List<Planning> ConvertJSON3(string result)
		{
			List<Planning> lst = new List<Planning>();

			Planning plan = new Planning();
			try
			{
				object inter = JsonConvert.DeserializeObject(result);

				foreach (JToken token in ((JObject)inter).Children())
				{
					if (token is JProperty)
					{
						var prop = token as JProperty;
						switch (token.Path)
						{
							case "filiale":
								var fili = JsonConvert.DeserializeObject<Filiale>(prop.Value.ToString());
								plan.filiale = fili;
								break;
							case "agenda":
								var ageList = new List<Agenda>();
								// Each element of the agenda value is deserialized on its own, so
								// one bad element fails the whole conversion.
								foreach (JToken age in prop.Value)
								{
									var ageObj = JsonConvert.DeserializeObject<Agenda>(age.ToString());
									ageList.Add(ageObj);
								}
								plan.agenda = ageList;
								break;
						}
					}
				}
				lst.Add(plan);
			}
			catch (Exception oEx)
			{
				lst = null;
			}
			return lst;
		}

		/// <summary>
		/// Converts a top-level JSON object to T. Non-object input or a conversion error returns
		/// default(T).
		/// </summary>
		public static T ConvertJSON4<T>(string result)
		{
			try
			{
				object inter = JsonConvert.DeserializeObject(result);

				return ((JObject)inter).ToObject<T>();
			}
			catch (Exception oEx)
			{
				return default(T);
			}
		}

		/// <summary>
		/// A JProperty's only child is its value, and child.First is that value's first token. So
		/// {"x":[A,B],"y":[C]} gives [A, C]: one T per top-level property, taken from the first
		/// array element.
		/// </summary>
		public static List<T> ConvertJSON6<T>(string result)
		{
			try
			{
				var list = new List<T>();
				object inter = JsonConvert.DeserializeObject(result);

				foreach (JToken token in ((JObject)inter).Children())
				{
					foreach (var child in (token as JProperty).Children())
					{
						T objT = JsonConvert.DeserializeObject<T>(child.First.ToString());
						list.Add(objT);
					}
				}
				return list;
			}
			catch (Exception oEx)
			{
				return null;
			}
		}

		/// <summary>
		/// Agenda-only form of ConvertJSON2, with the same null on failure.
		/// </summary>
		public static List<Agenda> ConvertJSON7(string result)
		{
			List<Agenda> lst = new List<Agenda>();
			try
			{
				lst = JsonConvert.DeserializeObject<List<Agenda>>(result);
			}
			catch (Exception oEx)
			{
				lst = null;
			}
			return lst;
		}

		/// <summary>
		/// Replaces every occurrence of each key, in dictionary order. Null text makes Contains
		/// throw, which is caught, so null is returned unchanged.
		/// </summary>
		public static string Htmlt_to_Accent(string text)
		{
			try
			{
				foreach (KeyValuePair<string, char> letter in DicoAccents)
				{
					if (text.Contains(letter.Key))
					{
						text = text.Replace(letter.Key, letter.Value.ToString());
					}
				}
			}
			catch (Exception oEx) { }
			return text;
		}

		/// <summary>
		/// Encodes the UTF-8 bytes, so "hi" becomes "aGk=" and an accented letter takes two bytes.
		/// Null input returns null.
		/// </summary>
		public static string Base64Encode(string plainText)
		{
			try
			{
				var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
				return System.Convert.ToBase64String(plainTextBytes);
			}
			catch (Exception oEx)
			{
				return null;
			}
		}

		/// <summary>
		/// Reverses Base64Encode. Invalid base64 or null input returns null.
		/// </summary>
		public static string Base64Decode(string plainText)
		{
			try
			{
				var base64EncodedBytes = System.Convert.FromBase64String(plainText);
				return System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
			}
			catch (Exception oEx)
			{
				return null;
			}
		}

		/// <summary>
		/// Where the setting BELBEVO_SERVER names a server (for example http://127.0.0.1:5080),
		/// the scheme and host of an https:// address are replaced by it; unset, the address stays
		/// as written.
		/// </summary>
		public static string ServerUrl(string url)
		{
			string server = Environment.GetEnvironmentVariable("BELBEVO_SERVER");
			if (string.IsNullOrEmpty(server) || !url.StartsWith("https://")) return url;
			int path = url.IndexOf('/', "https://".Length);
			return server.TrimEnd('/') + (path < 0 ? "/" : url.Substring(path));
		}

		/// <summary>
		/// Strips the site origin so the image path is relative, then puts it in the stream query.
		/// The '?' of the original becomes '&amp;', so "/img/a.jpg?v=2" with width 300 gives
		/// image=/img/a.jpg&amp;v=2&amp;width=300&amp;compression=80.
		/// </summary>
		public static string Thumbnailizer(string url, int width)
		{
			try
			{
				url = url.Replace("http://www.belbevo.example", "");
				url = url.Replace("https://www.belbevo.example", "");
			}
			catch (Exception oEx) { }
			return "https://www.belbevo.example/fr/stream/index.html?image=" + url.Replace("?", "&") + "&width=" + width + "&compression=80";
		}

		/// <summary>
		/// Returns the stored topic list. A missing or empty entry is reset to {"general"}, and a
		/// save is started without awaiting it. A stored value that is not a string[] makes the
		/// cast throw, so the method returns null.
		/// </summary>
		public static string[] GetNotifSubs()
		{
			try
			{
				var firstDefaultvalue = new string[] { "general" };

				if (!Application.Current.Properties.ContainsKey("NotifSub"))
				{
					Application.Current.Properties["NotifSub"] = firstDefaultvalue;
					Application.Current.SavePropertiesAsync();
				}
				else
				{
					string[] actual = (string[])Application.Current.Properties["NotifSub"];
					if (actual == null || actual.Count() < 1)
					{
						Application.Current.Properties["NotifSub"] = firstDefaultvalue;
						Application.Current.SavePropertiesAsync();
					}
					else
					{
						firstDefaultvalue = actual;
					}
				}
				return firstDefaultvalue;
			}
			catch (Exception oEx)
			{
				return null;
			}
		}

		/// <summary>
		/// Loads config.xml through the platform service. A missing file or XML that does not parse
		/// leaves conf null.
		/// </summary>
		public static async Task<Config> GetConf()
		{
			Config  conf = null;
			try
			{
				ISaveAndLoad sl = DependencyService.Get<ISaveAndLoad>();
				string conTxt = await sl.LoadTextAsync("config.xml");
				conf = DataHelper.DeserializeToConfig(conTxt);
			}
			catch
			{ }
			return conf;
		}
	}
}
