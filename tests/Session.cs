/*
 * Gives each test a fresh app state: it resets the app assembly's static fields, copies the data
 * files into a temporary directory, captures console output and starts the program there. Helpers
 * drive the program with text events and read back scene objects, the captured log and QR codes
 * decoded from sprite textures. Proxy helpers send HttpClient traffic to a local server or to a
 * dead port. Dispose undoes the console, server and directory changes. Tests run one at a time
 * because statics, Console.Out and HttpClient.DefaultProxy are shared by the whole process.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using StbImageSharp;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the app, as a new process would have it, through the example's own scene
/// builders and host events, on a copy of example/data.
/// </summary>
public abstract class Session : IDisposable
{
    protected readonly string dir = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    WebApplication server;

    protected Session()
    {
        foreach (Type type in typeof(RunScript).Assembly.GetTypes())
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Constants and readonly fields are skipped, as are fields or types whose names
                // contain '<'.
                if (field.IsLiteral || field.IsInitOnly || field.Name.Contains('<') || type.Name.Contains('<')) continue;
                // Lists and dictionaries are emptied in place. Every other field goes back to its
                // default: zero for value types, null otherwise.
                if (field.GetValue(null) is IList list) list.Clear();
                else if (field.GetValue(null) is IDictionary dictionary) dictionary.Clear();
                else field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
        AndroidJavaObject.Calls.Clear();
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        // This is set before Program.Start so that start-up output also lands in Log.
        Console.SetOut(log);
        Player.SetPointer(new Vector3(), false);
        Program.Start(dir);
    }

    protected string Log => log.ToString();

    protected void Run(params string[] events) { foreach (string e in events) Program.Run(e); }

    /// <summary>
    /// The catalogue path goes with an @ prefix, then five frames run.
    /// </summary>
    protected void Launch() { Run("send ReceiveJson ShowMessage @" + dir + "/catalogue.json", "frames 5"); }

    /// <summary>
    /// Each tile is clicked and then given three frames, in the order given.
    /// </summary>
    protected void TryOn(params string[] tiles) { foreach (string tile in tiles) Run("click " + tile, "frames 3"); }

    protected static GameObject Find(string name) => Program.Find(name);

    protected static Transform[] Children(string name) => Find(name).transform.Cast<Transform>().ToArray();

    protected static ImageResult Png(byte[] png) => ImageResult.FromMemory(png, ColorComponents.RedGreenBlueAlpha);

    protected static string Decode(Sprite qr)
    {
        // The texture is turned into PNG and then into RGBA bytes that the ZXing reader can
        // binarize.
        ImageResult image = Png(qr.texture.EncodeToPNG());
        LuminanceSource source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
    }

    /// <summary>Starts the server stand-in on a free loopback port and points the proxy setting at it.</summary>
    protected void StartServers()
    {
        // Port 0 lets the OS pick a free port. The actual address is read from server.Urls after
        // the server starts.
        server = Servers.Build(new[] { "--urls", "http://127.0.0.1:0" });
        server.StartAsync().GetAwaiter().GetResult();
        HttpClient.DefaultProxy = new WebProxy("http://" + new Uri(server.Urls.First()).Authority);
    }

    /// <summary>Points the proxy setting at a loopback port where nothing listens.</summary>
    protected static void ProxyToClosedPort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // The listener is stopped so that the OS-assigned port is known but closed, and
        // connections to it fail.
        listener.Stop();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        // The server is null unless StartServers was called.
        server?.StopAsync().GetAwaiter().GetResult();
        Directory.Delete(dir, true);
    }
}
