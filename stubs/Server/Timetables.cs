// Part of the stand-in web site (see Program.cs): the timetables. The course types, and the
// sessions laid out from the weekly slots of data/horaires.json (club, weekdays, start, end,
// course, teacher) for today and the next 20 days. And the answers of the timetable page to a
// member: favourite club, favourite courses (data/favoris.json), profile photo, kept per member
// while the site runs.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Site
    {
        static partial void MapTimetables(WebApplication app)
        {
            app.MapGet("/fr/flux/listeTypeCours/", () => Json(Data("horaires.json")["types"]));
            app.MapGet("/fr/flux/horaires/index.html", (HttpRequest request) => Json(Sessions(request.Query)));

            // Each answers {"response": "true"}, or "false" for an e-mail that is no member's.
            app.MapGet("/fr/flux/favori/index.html", (string email, string filiales_id) =>
            {
                if (!Membre(email)) return Reponse(false);
                clubsFavoris[email] = filiales_id ?? "";
                return Reponse(true);
            });
            app.MapGet("/fr/flux/favoricours/index.html", (string email, string cours_id) =>
                Reponse(Membre(email) && (Data("favoris.json")[email]?["cours"]?.AsArray().Any(c => (string)c == cours_id) ?? false)));
            app.MapPost("/fr/flux/photo/index.html", async (string email, HttpRequest request) =>
            {
                var photo = Convert.FromBase64String(await new StreamReader(request.Body).ReadToEndAsync());
                if (!Membre(email) || photo.Length == 0) return Reponse(false);
                photos[email] = photo;
                return Reponse(true);
            });
            app.MapGet("/fr/flux/photo/index.html", (string email) => Reponse(Membre(email) && photos.TryRemove(email, out _)));
        }

        static readonly ConcurrentDictionary<string, string> clubsFavoris = new ConcurrentDictionary<string, string>();
        static readonly ConcurrentDictionary<string, byte[]> photos = new ConcurrentDictionary<string, byte[]>();

        static bool Membre(string email) => Data("membres.json").AsArray().Any(m => (string)m["utilisateur"]["fiche"]["email"] == email);

        static IResult Reponse(bool ok) => Json(new JsonObject { ["response"] = ok ? "true" : "false" });

        /// <summary>
        /// The dated sessions, kept when they match each parameter given: filiales_id (the club),
        /// typecours (the course's agendas_type), cours_id, crenaux (the slot of the start hour).
        /// </summary>
        static JsonArray Sessions(IQueryCollection query)
        {
            bool Keeps(string name, string value) => string.IsNullOrEmpty(query[name]) || query[name] == value;
            var cours = Data("cours.json").AsArray();
            var sessions = new JsonArray();
            for (int day = 0; day <= 20; day++)
            {
                var date = DateTime.Today.AddDays(day);
                int jour = date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
                foreach (var slot in Data("horaires.json")["creneaux"].AsArray().OrderBy(s => (string)s["debut"]))
                {
                    var course = cours.First(c => (string)c["cours_id"] == (string)slot["cours"]);
                    var debut = date + TimeSpan.Parse((string)slot["debut"]);
                    if (!slot["jours"].AsArray().Any(j => (int)j == jour) || !Keeps("filiales_id", (string)slot["club"])
                        || !Keeps("typecours", (string)course["agendas_type"]) || !Keeps("cours_id", (string)course["cours_id"])
                        || !Keeps("crenaux", debut.Hour < 12 ? "matin" : debut.Hour < 14 ? "midi" : debut.Hour < 19 ? "apresmidi" : "soir"))
                        continue;
                    sessions.Add(new JsonObject
                    {
                        ["horaires_id"] = slot["id"] + "-" + date.ToString("yyyyMMdd"),
                        ["cours_id"] = course["cours_id"].DeepClone(),
                        ["filiales_id"] = slot["club"].DeepClone(),
                        ["horaires_jour"] = jour.ToString(),
                        ["horaires_date"] = date.ToString("yyyy-MM-dd"),
                        ["horaires_debut"] = debut.ToString("yyyy-MM-dd HH:mm:ss"),
                        ["horaires_fin"] = (date + TimeSpan.Parse((string)slot["fin"])).ToString("yyyy-MM-dd HH:mm:ss"),
                        ["horaires_prof"] = slot["prof"].DeepClone(),
                        ["cours"] = course.DeepClone(),
                    });
                }
            }
            return sessions;
        }
    }
}
