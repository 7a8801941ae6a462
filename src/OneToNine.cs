/*
 * Toggles a split-screen view, but only once at least four frames are loaded. Each loaded frame
 * gets its own camera layer from 9 upward and a slot in BundleGlass.nineScreenModel. The window
 * panels and the info area then flip visibility, and the Android activity is told to hide or show
 * its back-key cover. Closing the view puts the first loaded frame back on layer 8 and makes it
 * BundleGlass.temp, so ExchangeModel next swaps from it.
 */
using UnityEngine;

public class OneToNine : MonoBehaviour
{

    public static OneToNine _instance;

    public Transform NineWindowsRoot;
    public Transform NineWindowsAear;

    public Transform nineScreen;
    public Transform glassesInfoWindow;

    public static bool isSlipScreen;


    void Start()
    {
        isSlipScreen = false;
        _instance = this;

        BundleGlass.nineScreen = nineScreen;
    }

    void Update()
    {
        
    }

    public void ToNine()
    {
        if (RunScript.glassesList.Count<4)
        {
            return;
        }
        isSlipScreen = !isSlipScreen;

        // layer is also the slot index: frames get layers 9 to 13 and slots 0 to 4, and every
        // frame after the fifth also takes layer 13 and slot 4, overwriting the previous one.
        int layer = 0;
        foreach (Transform glass in RunScript.glassesList)
        {
            //改变子框架的层级
            glass.gameObject.layer = 9 + layer;
            glass.GetChild(0).gameObject.layer = 9 + layer;
            glass.GetChild(1).gameObject.layer = 9 + layer;
            glass.GetChild(2).gameObject.layer = 9 + layer;

            BundleGlass.nineScreenModel[layer] = glass.gameObject;

            glass.gameObject.SetActive(true);

            if (layer<4)
            {
                layer++;
            }
            
        }
        
        //隐藏或显示镜框模块
        NineWindowsRoot.gameObject.SetActive(!NineWindowsRoot.gameObject.active);
        //隐藏或显示半透明遮罩
        NineWindowsAear.gameObject.SetActive(!NineWindowsAear.gameObject.active);

        //隐藏或显示遮住返回键的view
        if (NineWindowsRoot.gameObject.active)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("hideBackPress", "隐藏返回键");
            jo.Dispose();
            jc.Dispose();
        }
        else
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("showBackPress", "显示返回键");
            jo.Dispose();
            jc.Dispose();
        }

        //显示或关闭眼镜信息展示区
        glassesInfoWindow.gameObject.SetActive(!glassesInfoWindow.gameObject.active);

        //关闭切换眼镜时，使当前选中的眼镜正常挂在面部
        if (!NineWindowsRoot.gameObject.active)
        {
            BundleGlass.temp = RunScript.glassesList[0].gameObject;
            RunScript.glassesList[0].gameObject.layer = 8;
            RunScript.glassesList[0].GetChild(0).gameObject.layer = 8;
            RunScript.glassesList[0].GetChild(1).gameObject.layer = 8;
            RunScript.glassesList[0].GetChild(2).gameObject.layer = 8;
        }
    }
}
