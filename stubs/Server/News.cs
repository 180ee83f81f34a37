// Part of the stand-in web site (see Program.cs): the news and the events. Each feed holds the
// items whose publication window (actualites_publication … actualites_publication_fin, an
// empty end leaving it open) holds today.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static partial class Site
    {
        static partial void MapNews(WebApplication app)
        {
            app.MapGet("/fr/flux/actualites/", () => Json(Published(Data("actualites.json"))));
            app.MapGet("/fr/flux/evenements/", () => Json(Published(Data("evenements.json"))));
        }

        static JsonObject Published(JsonNode items)
        {
            DateTime Day(JsonNode date) => DateTime.Parse((string)date, CultureInfo.InvariantCulture).Date;
            return new JsonObject(items.AsObject()
                .Where(i => Day(i.Value["actualites_publication"]) <= DateTime.Today
                    && (string.IsNullOrEmpty((string)i.Value["actualites_publication_fin"]) || Day(i.Value["actualites_publication_fin"]) >= DateTime.Today))
                .Select(i => KeyValuePair.Create(i.Key, i.Value.DeepClone())));
        }
    }
}
