// Stand-in for the web site whose feeds the app reads (the real one can't be reached from
// these machines). It answers by path, whatever the host the app asked for, and computes
// its answers from the small data files in data/.
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Site
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            MapShell(app);
            MapNews(app);
            MapTipsAndCourses(app);
            MapClubs(app);
            MapTimetables(app);
            MapMember(app);
            MapUploads(app);
            return app;
        }

        static partial void MapShell(WebApplication app);
        static partial void MapNews(WebApplication app);
        static partial void MapTipsAndCourses(WebApplication app);
        static partial void MapClubs(WebApplication app);
        static partial void MapTimetables(WebApplication app);
        static partial void MapMember(WebApplication app);
        static partial void MapUploads(WebApplication app);

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string DataPath(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

        public static JsonNode Data(string name) => JsonNode.Parse(File.ReadAllText(DataPath(name)));

        public static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(JsonOptions), "application/json; charset=utf-8");
    }
}
