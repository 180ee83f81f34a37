// Part of the stand-in web site (see Program.cs): the tips and the courses.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static partial class Site
    {
        static partial void MapTipsAndCourses(WebApplication app)
        {
            // conseils: the tips of one category (1 nutrition, 2 training, 3 well-being), keyed by id.
            app.MapGet("/fr/flux/conseils/index.html", (string type) => Json(Data("conseils.json")[type ?? ""]?.DeepClone() ?? new JsonObject()));
            // cours: the courses given this season; coursall: every course, for the sessions' details.
            app.MapGet("/fr/flux/cours/", () => Json(new JsonArray(Data("cours.json").AsArray()
                .Where(c => (string)c["cours_active"] == "1").Select(c => c.DeepClone()).ToArray())));
            app.MapGet("/fr/flux/coursall/", () => Json(Data("cours.json")));
        }
    }
}
