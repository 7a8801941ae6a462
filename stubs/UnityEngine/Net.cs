// A plain stand-in for the Unity engine, which can't be had here: WWW reads file:// URLs and sends
// http:// and https:// ones through HttpClient (which honours the http_proxy and https_proxy
// settings); asset bundles are a text format of this stand-in's own, since Unity's binary format is
// not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string fileName)> files = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files.Add((fieldName, contents, fileName)); }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in fields) content.Add(new StringContent(field.Value), field.Key);
            foreach (var file in files) content.Add(new ByteArrayContent(file.data), file.name, file.fileName);
            return content;
        }
    }

    /// <summary>Loads at once, in the constructor: a coroutine that yields it goes on next frame.</summary>
    public class WWW
    {
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone { get; }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring("file://".Length));
                else
                {
                    using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                    HttpResponseMessage response = (form == null ? client.GetAsync(url) : client.PostAsync(url, form.Content())).GetAwaiter().GetResult();
                    bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.Message; }
            isDone = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture { get { return Texture2D.Decode(bytes); } }

        public AssetBundle assetBundle { get { return AssetBundle.Parse(text); } }

        public void Dispose() { }
    }

    /// <summary>
    /// The stand-in's bundle format: the first line names the main asset, each further line one child
    /// part, which gets a MeshRenderer whose material has a blank texture.
    /// </summary>
    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        internal static AssetBundle Parse(string text)
        {
            string[] lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            if (lines.Length == 0) return null;
            GameObject root = new GameObject(lines[0], false);
            foreach (string part in lines.Skip(1))
            {
                GameObject child = new GameObject(part, false);
                child.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { mainTexture = new Texture2D(8, 8) };
                child.transform.SetParent(root.transform);
            }
            return new AssetBundle { mainAsset = root, name = lines[0] };
        }

        public Object LoadAsset(string name) { return mainAsset.name == name ? mainAsset : null; }

        public Object[] LoadAllAssets() { return new[] { mainAsset }; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
