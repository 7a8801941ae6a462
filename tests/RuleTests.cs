/*
 * Checks the limits that the jobs depend on: split screen with fewer than four frames, a Clear
 * word that does not match, a refused upload, and a catalogue that is rejected.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests : Session
{
    [Fact]
    public void SplitScreenNeedsFourFrames()
    {
        Launch();
        TryOn("RG_9014_C3", "RG_9015_C1", "RG_9014_C2");
        Run("send OneToNine ToNine");
        // With three frames, nothing opens, no Android call is made, and the last frame keeps
        // layer 8.
        Assert.False(Find("NineWindows").activeSelf || OneToNine.isSlipScreen);
        Assert.Empty(AndroidJavaObject.Calls);
        Assert.Equal(8, Find("faceObject").transform.FindChild("RG_9014_C2").gameObject.layer);
    }

    [Fact]
    public void ClearIgnoresAnyOtherWord()
    {
        Launch();
        TryOn("RG_9014_C3");
        Run("send GetMessage ClearItem Clear");
        // Six children is StripStart plus five tiles, and three under faceObject is the two base
        // children plus one frame, so nothing was cleared.
        Assert.Equal(6, Find("GlassesIconZone").transform.childCount);
        Assert.Equal(3, Find("faceObject").transform.childCount);
        Assert.Equal(5, RunScript.glassesDic.Count);
    }

    [Fact]
    public void RefusedUploadLeavesLastresultEmpty()
    {
        ProxyToClosedPort();
        Launch();
        Run("send SavePicAndShow Click", "frames 20");
        // A refused upload leaves Lastresult as the empty string and still shows the UI again.
        Assert.Equal("", SavePicAndShow.Lastresult);
        Assert.True(Find("UI").activeSelf);
    }

    [Fact]
    public void CatalogueWithANonIntegerVersionOrARepeatedNameThrows()
    {
        Run("send ReceiveJson ShowMessage {'version':2.5,'glassesInfo':[]}");
        Assert.Contains("FormatException", Log);
        Assert.NotNull(GameObject.Find("ReceiveJson"));
        Run("send ReceiveJson ShowMessage {'version':2,'glassesInfo':[{'assetbundleName':'A','glassesName':'a','price':'1','glassesIConName':'i','goodId':'1'},"
            + "{'assetbundleName':'A','glassesName':'b','price':'1','glassesIConName':'i','goodId':'2'}]}");
        Assert.Contains("ArgumentException", Log);
        // The repeated bundle name "A" reaches glassesName twice before the ArgumentException is
        // logged. ReceiveJson stays, so scene 1 is not loaded.
        Assert.Equal(new[] { "A", "A" }, RunScript.glassesName);
        Assert.NotNull(GameObject.Find("ReceiveJson"));
    }
}
