/*
 * Captures the screen automatically when a frame is detected on the face while RunScript.zhe is
 * inactive. Update hides the canvas and every faceObject child from the third on; GetCapture then
 * reads the screen at end of frame, saves it as JPEG to Screenshot3/img.jpg under
 * persistentDataPath and shows everything again. isSlipPhoto then blocks further captures until
 * JudgeIsOn.isGlassOn has read 0 for more than one second in total. GetPhotoOfUser and SendAndGet
 * take a capture and post the saved file as form field img to a detection service.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;


public class SliptTakePhoto : MonoBehaviour
{
    int isDetected;
    public static float num = 0;

    bool isSlipPhoto = false;

    private GameObject canvasUI;

    float timer;

    float photoTimer = 0;

    void Start()
    {
        isSlipPhoto = false;

        canvasUI = GameObject.Find("Canvas");
    }

    void Update()
    {
        isDetected = JudgeIsOn.isGlassOn;

        if (isDetected == 0)
        {

            timer += Time.deltaTime;

            if (timer > 1)
            {
                isSlipPhoto = false;
            }
        }
        if (isSlipPhoto)    //每次滑动相片时禁止自动截屏
        {
            return;
        }
        if (!RunScript.zhe.activeInHierarchy && isDetected==1)
        {
            canvasUI.GetComponent<Canvas>().enabled = false;
            //判断是否有眼镜显示
            int glass_num = GameObject.Find("faceObject").transform.childCount;
            if (glass_num>2)
            {
                for (int i=2;i<glass_num;i++)
                {
                    GameObject.Find("faceObject").transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            photoTimer += Time.deltaTime;

            // Until a GetCapture finishes and sets isSlipPhoto, each Update that reaches this
            // branch starts another capture.
            StartCoroutine(GetCapture());
        }
    }
    IEnumerator GetCapture()
    {
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        //保存拍照区域，bool是否存储mipmap
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);    //UV的偏移量和位置，取得从位置0开始的width宽height高的矩形
        tex.Apply();     //从CPU传至GPU
        canvasUI.GetComponent<Canvas>().enabled = true;
        //图片数据数组
        byte[] imagebytes = tex.EncodeToJPG();
        //文件保存路径和名称
        string path = Application.persistentDataPath + "/Screenshot3/img.jpg";
        string pathonly = Path.GetDirectoryName(path);

        // CreateDirectory does nothing if the folder exists, and FileMode.Create replaces any
        // earlier img.jpg.
        Directory.CreateDirectory(pathonly);
        FileStream fs = new FileStream(path, FileMode.Create);

        //数据写入
        fs.Write(imagebytes, 0, imagebytes.Length);
        isSlipPhoto = true;
        //释放
        fs.Close();
        Destroy(tex);

        //开启眼镜
        int glass_num = GameObject.Find("faceObject").transform.GetChildCount();
        if (glass_num > 2)
        {
            for (int i = 2; i < glass_num; i++)
            {
                GameObject.Find("faceObject").transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        yield return new WaitForSeconds(1);
    }

    IEnumerator GetPhotoOfUser()
    {
        yield return new WaitForEndOfFrame();

        string androidPath = Application.persistentDataPath + "/Screenshot3/img.jpg";
        string pathonly = Path.GetDirectoryName(androidPath);
        Directory.CreateDirectory(pathonly);

        Application.CaptureScreenshot("img.jpg");

        isSlipPhoto = true;
        canvasUI.GetComponent<Canvas>().enabled = true;

        //开启眼镜
        int glass_num = GameObject.Find("faceObject").transform.GetChildCount();
        if (glass_num > 2)
        {
            for (int i = 2; i < glass_num; i++)
            {
                GameObject.Find("faceObject").transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        StartCoroutine(SendAndGet());
    }

    IEnumerator SendAndGet()
    {
        // Reads the saved JPEG back through a file URL, re-encodes it and posts it as multipart
        // field img. The texture is destroyed only after the response arrives, and the response
        // text is only logged.
        string path = "file:///"+Application.persistentDataPath + "/Screenshot3/img.jpg";
        WWW img = new WWW(path);
        yield return img;

        Texture2D texture2D = img.texture;
        byte[] photo = texture2D.EncodeToJPG();



        
        WWWForm wwwform = new WWWForm();
        wwwform.AddBinaryData("img", photo, "img.jpg");

        WWW getData = new WWW("https://m.facedetect.example/api/v2/detection.php?action=detect", wwwform);
        yield return getData;
        Destroy(texture2D);
       
        Debug.Log(getData.text);
    }
}
