/*
 * Each frame copies the share flag and picture path into two labels. Share takes
 * SavePicAndShow.Lastresult and raises the flag. The next Update then passes that path to the
 * current Android activity's StartActivity method and clears the flag, so each Share call produces
 * one call into the activity.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidAPI : MonoBehaviour {

    public Text text;
    public Text text2;

    public static bool canShare;

    float timer;
    void Start()
    {
        timer = 0;
        canShare = false;

        // Renames this GameObject, so anything that finds or messages it by name has to use the
        // new name.
        name = "Lannonor";
    }

    public static string pictureUrl = null;

    void Update()
    {

        text.text = (canShare).ToString();
        text2.text = pictureUrl;

        if (canShare)
        {

        
            timer += Time.deltaTime;
            //同一时间只能发送一次图片，否则卡死
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("StartActivity", pictureUrl);
            jo.Dispose();
            jc.Dispose();
            canShare = false;
            pictureUrl = null;
            timer = 0;
            
        }
        

    }

    public void Share()
    {

        pictureUrl = SavePicAndShow.Lastresult;
        canShare = true;
    }
}
