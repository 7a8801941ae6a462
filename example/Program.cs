// The start: plays the Unity player's and the Android app's part. It builds the two scenes, loads
// scene 0, runs one frame, then reads host events from standard input, one a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument the current directory serves as DIR. After Start, each line of standard
        // input is one event, until the input ends.
        Start(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>DIR is where the Android app put the icons and bundles, and where photos go.</summary>
    public static void Start(string dir)
    {
        // The path is made absolute, so paths built on it keep pointing at DIR.
        Application.persistentDataPath = Path.GetFullPath(dir);
        // As on Android, where dataPath is the app's package file, nothing can be written into it.
        Application.dataPath = typeof(Program).Assembly.Location;
        // Both builders are registered before the first LoadScene. Scene 0 is a single object
        // named ReceiveJson holding a ReceiveJson component.
        Player.RegisterScene(0, () => Add<ReceiveJson>("ReceiveJson"));
        Player.RegisterScene(1, BuildScene1);
        // The scene is loaded and one frame is run before Start returns, so Main reads the first
        // event only after that frame.
        Player.LoadScene(0);
        Player.Frame();
    }

    /// <summary>One host event: send, click, type, mouse, key, frames, show or save.</summary>
    public static void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] w = line.Split(' ');
        // Rest(i) splits into at most i + 1 parts, so the last part keeps its inner spaces: for
        // "send Obj Method a b", Rest(3) is "a b". With too few words it is empty. Words are split
        // on single spaces, so doubled spaces give empty words and shift w.
        string Rest(int i) { string[] parts = line.Split(' ', i + 1); return parts.Length > i ? parts[i] : ""; }
        // Missing words, bad numbers, unknown key names and names that match nothing all throw.
        // The message is printed after the line, and Main goes on reading. EndOfEvent runs after
        // every event, failed ones included.
        try
        {
            switch (w[0])
            {
                case "send":
                    string arg = Rest(3);
                    // An argument starting with @ names a file whose whole text is sent instead;
                    // for example, "@in.json" sends the text of in.json.
                    Player.SendMessage(w[1], w[2], arg.StartsWith("@") ? File.ReadAllText(arg.Substring(1)) : arg);
                    break;
                case "click": Click(w[1]); break;
                // type NAME TEXT sets the Text found by that name to everything after the name,
                // spaces included. Find also takes inactive objects.
                case "type": Find(w[1]).GetComponent<Text>().text = Rest(2); break;
                case "mouse":
                    // The event is "mouse STATE X Y": any STATE but "up" holds the button. The
                    // pointer is set, then one frame runs so the scripts see it.
                    Player.SetPointer(new Vector3(float.Parse(w[2]), float.Parse(w[3]), 0), w[1] != "up");
                    Player.Frame();
                    break;
                // The key name must match a KeyCode member exactly, for example Backspace.
                case "key": Player.SetKey(Enum.Parse<KeyCode>(w[1])); Player.Frame(); break;
                // frames N runs N frames; a zero or negative N runs none.
                case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Player.Frame(); break;
                case "show":
                    // show NAME prints each object of that name, active or not, with its subtree;
                    // a plain show prints every root.
                    foreach (GameObject g in Player.SceneObjects().Where(g => w.Length > 1 ? g.name == w[1] : g.transform.parent == null)) Show(g, 0);
                    break;
                // save NAME FILE writes the whole texture behind the Image's sprite as PNG, not
                // only the sprite's rect.
                case "save": File.WriteAllBytes(w[2], Find(w[1]).GetComponent<Image>().sprite.texture.EncodeToPNG()); break;
                default: Console.WriteLine("unknown event: " + line); break;
            }
        }
        catch (Exception e) { Console.WriteLine(line + ": " + e.Message); }
        finally { Player.EndOfEvent(); }
    }

    // Any scene object of that name, active or not.
    public static GameObject Find(string name) { return Player.SceneObjects().First(g => g.name == name); }

    // A tap reaches an active object that has a Button (frames and their copies share the tiles'
    // names): its Button while enabled, or else its Toggle.
    static void Click(string name)
    {
        // Inactive objects are passed over, and so are same-named objects with neither a Button
        // nor a Toggle. The first active tappable object wins.
        GameObject target = Player.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy
            && (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null));
        Button button = target == null ? null : target.GetComponent<Button>();
        Toggle toggle = target == null ? null : target.GetComponent<Toggle>();
        // A disabled Button falls through to the Toggle on the same object. The listeners run
        // directly, with no frame after them.
        if (button != null && button.enabled) button.onClick.Invoke();
        else if (toggle != null) toggle.isOn = !toggle.isOn;
        else Console.WriteLine("click: nothing to tap on " + name);
    }

    /// <summary>
    /// Each level is indented two spaces. The line prints activeSelf rather than activeInHierarchy,
    /// and the quaternion's y component rather than an angle: a 90-degree turn about Y shows y
    /// 0.707. A Text shows its text in quotes; an Image shows its sprite's name and texture size.
    /// </summary>
    static void Show(GameObject g, int depth)
    {
        Text text = g.GetComponent<Text>();
        Image image = g.GetComponent<Image>();
        string what = text != null ? " \"" + text.text + "\""
            : image != null && image.sprite is Sprite s ? " sprite " + s.name + " " + s.texture.width + "x" + s.texture.height : "";
        Console.WriteLine(new string(' ', 2 * depth) + g.name + (g.activeSelf ? " active" : " inactive") + " layer " + g.layer
            + " y " + g.transform.rotation.y.ToString("0.###") + what);
        foreach (Transform child in g.transform) Show(child.gameObject, depth + 1);
    }

    /// <summary>
    /// The parent is set before SetActive, so an object made inactive already sits under its
    /// parent. The stub's AddComponent calls Player.Awaken at once only on an active scene object,
    /// so Add on an object made inactive adds its component without that call.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    // Scene 1: the objects that the scripts look up by name, and the public fields that they use.
    static void BuildScene1()
    {
        // faceObject is a child of the root Face Pivot, and FaceMask and FaceModel hang under
        // faceObject.
        GameObject faceObject = Make("faceObject", Make("Face Pivot"));
        GameObject faceMask = Make("FaceMask", faceObject);
        // The renderer and its material are in place before SetRenderQueue is added, because
        // AddComponent on this active scene object calls Player.Awaken right away.
        faceMask.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        faceMask.AddComponent<SetRenderQueue>();
        Make("FaceModel", faceObject);
        GameObject glasses = Make("glasses");
        // The glasses object gets three inactive children, glasses0 to glasses2.
        for (int i = 0; i < 3; i++) Make("glasses" + i, glasses, false);
        GameObject showArea = Make("ShowArea");

        GameObject canvas = Add<Canvas>("Canvas").gameObject;
        Make("zhe", canvas);
        GameObject ui = Make("UI", canvas);
        Make("ImageBG", ui);
        Add<Scrollbar>("SelectScrollbar", ui);
        GameObject iconZone = Add<GridLayoutGroup>("GlassesIconZone", ui).gameObject;
        Make("StripStart", iconZone);
        // Selected gets Icon, Name and Price children. The GlassesIcon template below has children
        // with the same names, so Find and Click by these names meet whichever object
        // Player.SceneObjects lists first.
        SelectedGlasses selected = Add<SelectedGlasses>("Selected", ui);
        selected.icon = Add<Image>("Icon", selected.gameObject);
        selected.name = Add<Text>("Name", selected.gameObject);
        selected.price = Add<Text>("Price", selected.gameObject);
        TakeAround around = showArea.AddComponent<TakeAround>();
        around.target = showArea.transform;
        around.aroundToggle = Add<Toggle>("AroundToggle", ui);
        Add<Wait>("Tip", ui);
        Text searchText = Add<Text>("SearchText", ui);
        Text label = Add<Text>("Label", ui);
        Text shareFlag = Add<Text>("ShareFlag", ui);
        Text shareLink = Add<Text>("ShareLink", ui);
        GameObject ewmZone = Make("EWMZone", canvas);
        // InfoPage, Gallery, NineWindows, NineMask, ShareQR and EWMPage all start inactive under
        // Canvas.
        GameObject infoPage = Make("InfoPage", canvas, false);
        Image marketQR = Add<Image>("MarketQR", infoPage);
        GameObject gallery = Make("Gallery", canvas, false);
        GameObject nineWindows = Make("NineWindows", canvas, false);
        GameObject nineMask = Make("NineMask", canvas, false);
        Image shareQR = Add<Image>("ShareQR", canvas, false);
        GameObject ewmPage = Make("EWMPage", canvas, false);

        Material kuangMat = new Material(Shader.Find("Standard")) { name = "KuangMat" };
        Material glassMat = new Material(Shader.Find("Standard")) { name = "glassMat" };
        Image glassesIcon = Add<Image>("GlassesIcon");
        BundleGlass bundleGlass = glassesIcon.gameObject.AddComponent<BundleGlass>();
        bundleGlass.KuangMat = kuangMat;
        bundleGlass.glassMat = glassMat;
        // The template's Icon carries a blank 388 x 367 texture as its sprite, so show reports
        // 388x367 for it.
        Add<Image>("Icon", glassesIcon.gameObject).sprite = Sprite.Create(new Texture2D(388, 367), new Rect(0, 0, 388, 367), new Vector2(0.5f, 0.5f));
        Add<Text>("Name", glassesIcon.gameObject);
        Add<Text>("Price", glassesIcon.gameObject);
        Player.Prefab(glassesIcon.gameObject);
        Image ewmTemplate = Add<Image>("EWMImage");
        Player.Prefab(ewmTemplate.gameObject);

        // Each script sits on a root object named after it, and its public fields point at the
        // objects built above.
        RunScript runScript = Add<RunScript>("RunScript");
        runScript.allUI = ui;
        runScript.needLayout = iconZone;
        runScript.GlassesIcon = glassesIcon;
        GetMessage getMessage = Add<GetMessage>("GetMessage");
        getMessage.iconParent = iconZone;
        getMessage.ewmParent = ewmZone;
        getMessage.infoWin = infoPage;
        getMessage.xiangceWin = gallery;
        OneToNine oneToNine = Add<OneToNine>("OneToNine");
        // NineWindowsRoot and nineScreen get the same Transform.
        oneToNine.NineWindowsRoot = oneToNine.nineScreen = nineWindows.transform;
        oneToNine.NineWindowsAear = nineMask.transform;
        oneToNine.glassesInfoWindow = selected.transform;
        Add<WinIndex>("WinIndex");
        SearchGlasses searchGlasses = Add<SearchGlasses>("SearchGlasses");
        searchGlasses.text = searchText;
        searchGlasses.needLayout = iconZone;
        GlassesInfoPage glassesInfoPage = Add<GlassesInfoPage>("GlassesInfoPage");
        glassesInfoPage.GlassesInfoWindow = infoPage.transform;
        glassesInfoPage.toggleImg = marketQR.transform;
        Add<ErWeiMaPageController>("ErWeiMaPageController").EWMPage = ewmPage.transform;
        Add<JudgeIsOn>("JudgeIsOn");
        Add<SliptTakePhoto>("SliptTakePhoto");
        SavePicAndShow savePicAndShow = Add<SavePicAndShow>("SavePicAndShow");
        savePicAndShow.myTexAdd = Add<Image>("Thumbnail", gallery);
        savePicAndShow.bigTex = Add<Image>("Photo", gallery);
        // SavePicAndShow and BarcodeCam are both given ShareQR.
        savePicAndShow.EWM = shareQR.transform;
        savePicAndShow.can = ui.transform;
        Add<BarcodeCam>("BarcodeCam").EWM = shareQR.transform;
        AndroidAPI androidAPI = Add<AndroidAPI>("AndroidAPI");
        androidAPI.text = shareFlag;
        androidAPI.text2 = shareLink;
        Add<GetInfo>("GetInfo");
        Add<CreatEWMtoMarket>("CreatEWMtoMarket").rootImg = ewmTemplate;
        Add<ModelJson>("ModelJson").text = label;
    }
}
