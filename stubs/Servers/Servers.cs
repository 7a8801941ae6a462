// Stand-ins for the two servers that the scripts post to, which can't be had here; the example
// reaches them through the https_proxy setting. Each connection opens with the proxy's CONNECT
// request, which is answered here, and then carries TLS under this stand-in's own certificate for
// the servers' host names; the first start makes it and adds it to the user's trusted roots. The
// image-share server keeps each uploaded PNG in memory and serves it back at its imgPath. The
// face-detection server answers with the posted image's width and height, read from the image
// itself: face detection is not rebuilt.
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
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
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        X509Certificate2 certificate = Certificate();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(listen =>
        {
            listen.Use(next => async connection => { if (await Connect(connection.Transport)) await next(connection); });
            listen.UseHttps(certificate);
        }));
        WebApplication app = builder.Build();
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

    /// <summary>Reads the proxy's CONNECT request and answers it, so that the TLS handshake follows.</summary>
    static async Task<bool> Connect(IDuplexPipe transport)
    {
        while (true)
        {
            ReadResult read = await transport.Input.ReadAsync();
            string head = Encoding.ASCII.GetString(read.Buffer.ToArray());
            int end = head.IndexOf("\r\n\r\n");
            if (end < 0 && !read.IsCompleted)
            {
                transport.Input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
                continue;
            }
            transport.Input.AdvanceTo(end < 0 ? read.Buffer.End : read.Buffer.GetPosition(end + 4));
            bool connect = end >= 0 && head.StartsWith("CONNECT ");
            await transport.Output.WriteAsync(Encoding.ASCII.GetBytes(connect ? "HTTP/1.1 200 Connection established\r\n\r\n" : "HTTP/1.1 405 Method Not Allowed\r\nConnection: close\r\n\r\n"));
            return connect;
        }
    }

    /// <summary>The certificate for the servers' host names, made once and kept in the user's store.</summary>
    static X509Certificate2 Certificate()
    {
        const string subject = "CN=Glasses try-on server stand-in";
        using X509Store personal = new X509Store(StoreName.My, StoreLocation.CurrentUser, OpenFlags.ReadWrite);
        X509Certificate2 certificate = personal.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subject, false).FirstOrDefault(c => c.HasPrivateKey);
        if (certificate != null) return certificate;
        using RSA key = RSA.Create(2048);
        CertificateRequest request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
        foreach (string host in new[] { "api.image-share.example", "m.faceme.me", "m.facedetect.example" }) names.AddDnsName(host);
        request.CertificateExtensions.Add(names.Build());
        using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pkcs12), null, X509KeyStorageFlags.PersistKeySet);
        personal.Add(certificate);
        using X509Store roots = new X509Store(StoreName.Root, StoreLocation.CurrentUser, OpenFlags.ReadWrite);
        roots.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
        return certificate;
    }
}
