// Part of the stand-in web site (see Program.cs): where the app posts data. It takes any
// non-empty content and answers it back as it came, with its content type; empty content is refused.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Site
    {
        static partial void MapUploads(WebApplication app)
        {
            app.MapPost("/fr/flux/envoi/", async (HttpRequest request) =>
            {
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                return body.Length == 0 ? Results.BadRequest() : Results.Text(body, request.ContentType);
            });
        }
    }
}
