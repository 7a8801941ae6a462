// Stand-ins for the two servers that the scripts post to, which can't be had here; the example
// reaches them through the http_proxy setting. The image-share server keeps each uploaded PNG in
// memory and serves it back at its imgPath. The face-detection server answers with the posted
// image's width and height, read from the image itself: face detection is not rebuilt.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using StbImageSharp;

public static class Servers
{
    const string DataUrl = "data:image/png;base64,";

    // No naming policy: the client reads "Status" and "imgPath" as written.
    static readonly JsonSerializerOptions AsWritten = new JsonSerializerOptions();

    public static void Main(string[] args) { Build(args).Run(); }

    public static WebApplication Build(string[] args)
    {
        WebApplication app = WebApplication.Create(args);
        ConcurrentDictionary<string, byte[]> images = new ConcurrentDictionary<string, byte[]>();

        app.MapPost("/api/attach/image/add", async (HttpRequest request) =>
        {
            string data = request.HasFormContentType ? (await request.ReadFormAsync())["imgData"].ToString() : "";
            byte[] png = new byte[data.Length];
            if (!data.StartsWith(DataUrl) || !Convert.TryFromBase64String(data.Substring(DataUrl.Length), png, out int length))
                return Results.BadRequest();
            string name = Guid.NewGuid().ToString("N") + ".png";
            images[name] = png[..length];
            return Results.Json(new { Status = 1, imgPath = "/images/" + name }, AsWritten);
        });

        app.MapGet("/images/{name}", (string name) =>
            images.TryGetValue(name, out byte[] png) ? Results.Bytes(png, "image/png") : Results.NotFound());

        app.MapPost("/api/v2/detection.php", async (HttpRequest request) =>
        {
            IFormFile img = request.HasFormContentType ? (await request.ReadFormAsync()).Files["img"] : null;
            if (img == null) return Results.BadRequest();
            using Stream stream = img.OpenReadStream();
            ImageInfo? info = ImageInfo.FromStream(stream);
            return info == null ? Results.BadRequest() : Results.Json(new { width = info.Value.Width, height = info.Value.Height }, AsWritten);
        });
        return app;
    }
}
