// Part of the stand-in web site (see Program.cs): the timetables. The course types, and the
// sessions laid out from the weekly slots of data/horaires.json (club, weekdays, start, end,
// course, teacher) for today and the next 20 days.
using System;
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
        }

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
