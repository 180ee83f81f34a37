// Part of the stand-in web site (see Program.cs): the member check of the account and bookings
// pages, against the members of data/membres.json.
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static partial class Site
    {
        static partial void MapMember(WebApplication app)
        {
            // The e-mail and the base64 password of the query. Answers the member's account, else
            // ["-1"].
            app.MapGet("/fr/flux/connect/index.html", (string email, string password) =>
            {
                var membre = Data("membres.json").AsArray().FirstOrDefault(m =>
                    string.Equals((string)m["utilisateur"]["fiche"]["email"], email, StringComparison.OrdinalIgnoreCase)
                    && Convert.ToBase64String(Encoding.UTF8.GetBytes((string)m["password"])) == password);
                if (membre == null) return Json(new JsonArray("-1"));
                var utilisateur = membre["utilisateur"].DeepClone();
                utilisateur["idSession"] = Guid.NewGuid().ToString("N");
                return Json(utilisateur);
            });
        }
    }
}
