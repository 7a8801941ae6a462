/*
 * Drives the app through Session's text commands, one test for each job. Most tests call Launch
 * and try frames on with TryOn. They feed clicks, pointer moves, keys, typed text and messages
 * through Run, and let time pass with "frames N". The asserts then read the scene through Find and
 * Children, the app's static fields, files under dir, AndroidJavaObject.Calls and Log. Facts carry
 * across tests: faceObject holds two children with no frame loaded, GlassesIconZone starts with a
 * StripStart child, and frame layers are compared between states.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of ../shared/JOBS.md, in its order.</summary>
public class JobTests : Session
{
    /// <summary>
    /// Catalogue entry names in the order the catalogue gives them. Tests compare whole sequences
    /// against this array, so its order must match both RunScript.glassesName and the icon strip.
    /// </summary>
    static readonly string[] Names = { "CL92033_H01", "RG_9015_C1", "RG_9014_C3", "RG_9014_C2", "RG_9013_C3" };

    /// <summary>
    /// Reads the text of the Text component on the given child, by index, of a tile or panel.
    /// </summary>
    static string TextOf(Transform t, int child) => t.GetChild(child).GetComponent<Text>().text;

    [Fact]
    public void CatalogueAtLaunchFillsTheLookupsAndLoadsScene1()
    {
        // The catalogue is given as a path after @, where later tests pass JSON inline.
        Run("send ReceiveJson ShowMessage @" + dir + "/catalogue.json");
        Assert.Equal(Names, RunScript.glassesName);
        // The last value, "3", comes back later as the name of the QR sprite after a try-on and as
        // the id at the end of the product-page link.
        Assert.Equal(new[] { "Romeo Gigli RG9014/C3", "580.0", "1475016124434450934", "3" }, RunScript.glassesDic["RG_9014_C3"]);
        Assert.Equal(2, RunScript.version);
        // ReceiveJson being gone and RunScript being present is how the test sees that the launch
        // scene was swapped for scene 1.
        Assert.Null(GameObject.Find("ReceiveJson"));
        Assert.NotNull(GameObject.Find("RunScript"));
    }

    [Fact]
    public void CatalogueStripHasATilePerEntryAndSeedsTheSelectedPanel()
    {
        Launch();
        // Skip(1) drops the strip's first child, which the Clear test shows is StripStart. The
        // rest are the tiles, named after the entries.
        Transform[] tiles = Children("GlassesIconZone").Skip(1).ToArray();
        Assert.Equal(Names, tiles.Select(t => t.name));
        Transform tile = tiles[2];
        Assert.Equal("Romeo Gigli RG9014/C3", TextOf(tile, 1));
        // The tile shows the catalogue price "580.0" with a yen sign in front.
        Assert.Equal("￥580.0", TextOf(tile, 2));
        Texture2D icon = tile.GetChild(0).GetComponent<Image>().sprite.texture;
        Assert.Equal((388, 367), (icon.width, icon.height));
        Assert.Equal(255, Png(icon.EncodeToPNG()).Data[3]);
        Assert.False(Find("zhe").activeSelf);
        Assert.Equal("Romeo Gigli CL92033_H01/C2", TextOf(Find("Selected").transform, 1));
        // Same, not Equal: the Selected panel must use the first tile's sprite instance, not a
        // copy of it.
        Assert.Same(tiles[0].GetChild(0).GetComponent<Image>().sprite, Find("Selected").GetComponent<SelectedGlasses>().icon.sprite);
        // A UnityEngine.Object tests true here when it is not null and not destroyed.
        Assert.True(Find("RunScript").GetComponent<RunScript>().GlassesIcon.transform.GetChild(0).GetComponent<Image>().sprite.texture);
    }

    [Fact]
    public void TryOnShowsTheFrameItsCopyAndItsProductQR()
    {
        Launch();
        TryOn("RG_9014_C3");
        Transform frame = Find("faceObject").transform.FindChild("RG_9014_C3");
        // The worn frame and its first three children all sit on layer 8. The swap test shows a
        // removed frame's child moving to 30.
        Assert.Equal(new[] { 8, 8, 8, 8 }, new[] { frame, frame.GetChild(0), frame.GetChild(1), frame.GetChild(2) }.Select(t => t.gameObject.layer));
        Assert.True(Find("ShowArea").transform.FindChild("RG_9014_C3").gameObject.activeSelf);
        Assert.Equal("3", Children("EWMZone").Single().GetComponent<Image>().sprite.name);
        Assert.Equal("Romeo Gigli RG9014/C3", TextOf(Find("Selected").transform, 1));
        // Clicking the same tile twice, then three frames, must still leave a single RG_9015_C1
        // under faceObject.
        Run("click RG_9015_C1", "click RG_9015_C1", "frames 3");
        Assert.Single(Children("faceObject"), t => t.name == "RG_9015_C1");
        Assert.Equal(8, Find("faceObject").transform.FindChild("RG_9015_C1").gameObject.layer);
    }

    [Fact]
    public void SwappingFramesMovesTheOldOneOutAndReusesALoadedOne()
    {
        Launch();
        TryOn("RG_9014_C3", "RG_9015_C1");
        Transform face = Find("faceObject").transform, copies = Find("ShowArea").transform;
        Assert.Equal(30, face.FindChild("RG_9014_C3").GetChild(2).gameObject.layer);
        Assert.False(copies.FindChild("RG_9014_C3").gameObject.activeSelf);
        Assert.Equal(8, face.FindChild("RG_9015_C1").gameObject.layer);
        Assert.True(copies.FindChild("RG_9015_C1").gameObject.activeSelf);
        TryOn("RG_9014_C3");
        // Trying RG_9014_C3 on again reuses the loaded copy: 2 base children plus 2 frames gives
        // 4, not 5.
        Assert.Equal(4, face.childCount);
        Assert.Equal(8, face.FindChild("RG_9014_C3").gameObject.layer);
        Assert.Equal(30, face.FindChild("RG_9015_C1").gameObject.layer);
        Assert.True(copies.FindChild("RG_9014_C3").gameObject.activeSelf);
    }

    [Fact]
    public void SplitScreenOpensAndCloses()
    {
        Launch();
        TryOn(Names);
        Run("send OneToNine ToNine");
        // Five frames tried on in Names order give layers 9 to 13 on each frame's child 1, one per
        // split window, in glassesList order.
        Assert.Equal(new[] { 9, 10, 11, 12, 13 }, RunScript.glassesList.Select(t => t.GetChild(1).gameObject.layer));
        Assert.True(Find("NineWindows").activeSelf && Find("NineMask").activeSelf);
        Assert.False(Find("Selected").activeSelf);
        // Opening split screen makes a hideBackPress Android call, and closing it makes a
        // showBackPress call.
        Assert.StartsWith("hideBackPress", AndroidJavaObject.Calls.Last());
        Run("send OneToNine ToNine");
        Assert.False(Find("NineWindows").activeSelf || Find("NineMask").activeSelf);
        Assert.StartsWith("showBackPress", AndroidJavaObject.Calls.Last());
        Assert.Equal(8, RunScript.glassesList[0].gameObject.layer);
        Assert.True(Find("Selected").activeSelf);
    }

    [Fact]
    public void FrameGoesIntoTheChosenSplitWindow()
    {
        Launch();
        TryOn(Names.Take(4).ToArray());
        // With window index 1 chosen, the new frame takes layer 10, the second value in the
        // 9-to-13 run above. RG_9015_C1, which was second in try-on order and so held that window,
        // drops to 30.
        Run("send OneToNine ToNine", "send WinIndex GetWinIndex 1");
        TryOn("RG_9013_C3");
        Assert.Equal(10, Find("faceObject").transform.FindChild("RG_9013_C3").GetChild(0).gameObject.layer);
        Assert.Equal(30, Find("faceObject").transform.FindChild("RG_9015_C1").GetChild(0).gameObject.layer);
    }

    [Fact]
    public void SearchShowsMatchingTilesCaseSensitively()
    {
        Launch();
        // Lists the tiles that are still active, in glassesIconList order.
        string[] Shown() => RunScript.glassesIconList.Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
        // "9014" matches two names. Lower-case "rg_" matches none, because the names are
        // upper-case. Empty text shows every tile again.
        Run("type SearchText 9014", "send SearchGlasses Search");
        Assert.Equal(new[] { "RG_9014_C3", "RG_9014_C2" }, Shown());
        Run("type SearchText rg_", "send SearchGlasses Search");
        Assert.Empty(Shown());
        Run("type SearchText ", "send SearchGlasses Search");
        Assert.Equal(Names, Shown());
    }

    [Fact]
    public void ProductPageShowsTheShopLinkOfTheCurrentFrame()
    {
        Launch();
        TryOn("RG_9014_C3");
        Run("send GlassesInfoPage Click");
        Assert.True(Find("InfoPage").activeSelf);
        Assert.Equal("http://www.shop.example/mobile/index.php?r=goods&id=3", Decode(Find("MarketQR").GetComponent<Image>().sprite));
        Run("send GlassesInfoPage Click");
        Assert.False(Find("InfoPage").activeSelf);
    }

    [Fact]
    public void QRPageTogglesOnEachClick()
    {
        Launch();
        Run("send ErWeiMaPageController Click");
        Assert.True(Find("EWMPage").activeSelf);
        Run("send ErWeiMaPageController Click");
        Assert.False(Find("EWMPage").activeSelf);
    }

    [Fact]
    public void DragTurnsTheFrameCopyOnlyInTheBandAndWithTheToggleOn()
    {
        Launch();
        Transform showArea = Find("ShowArea").transform;
        Run("click AroundToggle", "mouse down 700 1000", "mouse move 800 1000");
        // Quaternion y is sin(angle / 2). A first move of 100 pixels inside the band must turn the
        // copy exactly 5°.
        Assert.Equal(Quaternion.AngleAxis(5, Vector3.up).y, showArea.rotation.y, 4);
        for (int i = 0; i < 20; i++) Run("mouse move 800 1000");
        // 0.4 to 0.43 means an angle of about 47° to 51°, far below the 21 × 5° = 105° that the
        // moves would add up to unbounded, so the turn is held at a bound.
        Assert.InRange(showArea.rotation.y, 0.4f, 0.43f);
        Run("mouse up 800 1000", "mouse down 800 1000");
        for (int i = 0; i < 3; i++) Run("mouse move 700 1000");
        float turned = showArea.rotation.y;
        // Three moves the other way, at 5° each, must land on 35°, which fits a bound of 50°
        // reached above.
        Assert.Equal(Quaternion.AngleAxis(35, Vector3.up).y, turned, 4);
        // Moving to y 1500 leaves the band, and the second click turns the toggle off. Neither
        // case may change the rotation.
        Run("mouse move 600 1500", "mouse up 600 1500", "click AroundToggle", "mouse down 800 1000", "mouse move 600 1000");
        Assert.Equal(turned, showArea.rotation.y);
    }

    [Fact]
    public void GlassesOnDetectionTakesOneSnapshot()
    {
        Launch();
        string shot = Path.Combine(dir, "Screenshot3", "img.jpg");
        TryOn("RG_9014_C3");
        // A single try-on sets isGlassOn to 1 and writes one 1536 × 2048 snapshot.
        Assert.Equal(1, JudgeIsOn.isGlassOn);
        ImageResult image = Png(File.ReadAllBytes(shot));
        Assert.Equal((1536, 2048), (image.Width, image.Height));
        File.Delete(shot);
        Run("frames 5");
        // After the file is deleted, five more frames must not write it again, so the snapshot is
        // taken once.
        Assert.False(File.Exists(shot));
        Assert.True(Find("Canvas").GetComponent<Canvas>().enabled);
    }

    /// <summary>
    /// Shared setup for the photo tests. The 20 frames give the save, upload and QR steps time to
    /// finish.
    /// </summary>
    void TakePhoto()
    {
        Launch();
        TryOn("RG_9014_C3");
        Run("send SavePicAndShow Click", "frames 20");
    }

    [Fact]
    public async Task PhotoIsSavedUploadedAndItsLinkShownAsAQRCode()
    {
        // StartServers comes before TakePhoto, whose Launch and upload need the servers already
        // running.
        StartServers();
        TakePhoto();
        Assert.True(File.Exists(Path.Combine(dir, "screencapture2.png")));
        byte[] saved = File.ReadAllBytes(Directory.GetFiles(Path.Combine(dir, "ScreenshotApp"), "MyScreenshot_*.png").Single());
        Assert.True(Find("Thumbnail").GetComponent<Image>().sprite.texture);
        Assert.Equal(2048, Find("Thumbnail").GetComponent<Image>().sprite.texture.height);
        Assert.StartsWith("https://api.image-share.example/images/", SavePicAndShow.Lastresult);
        Assert.Equal(SavePicAndShow.Lastresult, Decode(Find("ShareQR").GetComponent<Image>().sprite));
        // The bytes served at the returned link must equal the screenshot saved under
        // ScreenshotApp.
        Assert.Equal(saved, await new HttpClient().GetByteArrayAsync(SavePicAndShow.Lastresult));
        Assert.True(Find("UI").activeSelf);
        Run("send SavePicAndShow Open");
        Assert.True(Find("ShareQR").activeSelf);
        Run("send SavePicAndShow Close");
        Assert.False(Find("ShareQR").activeSelf);
    }

    [Fact]
    public void ShareHandsTheLastPhotoLinkToTheAndroidApp()
    {
        StartServers();
        TakePhoto();
        Run("send Lannonor Share", "frames 1");
        // Single: sharing makes exactly one Android call, StartActivity with the last upload link.
        Assert.Equal("StartActivity(" + SavePicAndShow.Lastresult + ")", AndroidJavaObject.Calls.Single());
        Assert.Equal("True", Find("ShareFlag").GetComponent<Text>().text);
        Assert.Equal(SavePicAndShow.Lastresult, Find("ShareLink").GetComponent<Text>().text);
    }

    [Fact]
    public void UserPhotoIsSentToFaceDetection()
    {
        StartServers();
        Launch();
        // A press and release at 100, 100 writes the user photo to Screenshot/img.png. Backspace
        // and five frames then get the image size into Log.
        Run("mouse down 100 100", "mouse up 100 100");
        Assert.True(File.Exists(Path.Combine(dir, "Screenshot", "img.png")));
        Run("key Backspace", "frames 5");
        Assert.Contains("{\"width\":1536,\"height\":2048}", Log);
    }

    [Fact]
    public void CatalogueUpdateInScene1BuildsTheStrip()
    {
        // An empty version-1 catalogue first reaches scene 1 with no entries, so the full
        // catalogue arrives later through GetMessage.
        Run("send ReceiveJson ShowMessage {'version':1,'glassesInfo':[]}", "frames 2");
        Run("send GetMessage ShowMessage @" + dir + "/catalogue.json");
        Assert.Equal(Names, RunScript.glassesName);
        // The "glasses" children stay active while the strip is being built, and a try-on hides
        // all of them.
        Assert.All(Children("glasses"), t => Assert.True(t.gameObject.activeSelf));
        Run("frames 5");
        Assert.Equal(Names, Children("GlassesIconZone").Skip(1).Select(t => t.name));
        TryOn("RG_9014_C3");
        Assert.All(Children("glasses"), t => Assert.False(t.gameObject.activeSelf));
    }

    [Fact]
    public void ClearEmptiesEverythingAndClosesThePages()
    {
        Launch();
        TryOn(Names.Take(4).ToArray());
        Run("send GlassesInfoPage Click", "send OneToNine ToNine", "send GetMessage ClearItem clear");
        // Only StripStart is left in the strip.
        Assert.Equal(new[] { "StripStart" }, Children("GlassesIconZone").Select(t => t.name));
        // Two children is faceObject's count with no frame loaded.
        Assert.Equal(2, Find("faceObject").transform.childCount);
        Assert.Empty(Children("ShowArea"));
        Assert.Empty(Children("EWMZone"));
        Assert.Empty(RunScript.glassesDic);
        Assert.Empty(TakeAround.toInfoModel);
        Assert.False(Find("InfoPage").activeSelf || Find("NineWindows").activeSelf || OneToNine.isSlipScreen);
        Assert.StartsWith("showBackPress", AndroidJavaObject.Calls.Last());
        // After a clear, the catalogue can be loaded again and a try-on works as it did on launch.
        Run("send GetMessage ShowMessage @" + dir + "/catalogue.json", "frames 5");
        TryOn("RG_9014_C3");
        Assert.Equal(8, Find("faceObject").transform.FindChild("RG_9014_C3").gameObject.layer);
    }

    [Fact]
    public void LabelShowsTheText()
    {
        Launch();
        // The double space survives, so everything after the method name reaches ShowNext as one
        // argument.
        Run("send ModelJson ShowNext two  words");
        Assert.Equal("two  words", Find("Label").GetComponent<Text>().text);
    }

    [Fact]
    public void TipHidesItselfAfterOneAndAHalfSeconds()
    {
        Launch();
        Run("frames 35");
        Assert.True(Find("Tip").activeSelf);
        Run("frames 10");
        Assert.False(Find("Tip").activeSelf);
        Find("Tip").SetActive(true);
        Run("frames 1");
        // Activating the tip by hand once it has hidden does not get it hidden again on the next
        // frame.
        Assert.True(Find("Tip").activeSelf);
    }

    [Fact]
    public void FaceMaskGetsTheTransparentRenderQueue()
    {
        Launch();
        // 3000 is Unity's Transparent render queue.
        Assert.Equal(3000, Find("FaceMask").GetComponent<Renderer>().materials[0].renderQueue);
    }
}
