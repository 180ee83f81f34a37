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
            // cours: the courses given this season; coursall: every course, for the sessions' details.
            app.MapGet("/fr/flux/cours/", () => Json(new JsonArray(Data("cours.json").AsArray()
                .Where(c => (string)c["cours_active"] == "1").Select(c => c.DeepClone()).ToArray())));
            app.MapGet("/fr/flux/coursall/", () => Json(Data("cours.json")));
        }
    }
}
