// Part of the stand-in web site (see Program.cs): the clubs (centres).
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static partial class Site
    {
        static partial void MapClubs(WebApplication app)
        {
            app.MapGet("/fr/flux/centres/", () => Json(Data("centres.json")));
        }
    }
}
