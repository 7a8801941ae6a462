/*
 * Captures the screen at the end of a frame, shows it in two preview images, writes it as PNG to
 * persistent storage (and on Android to a ScreenshotApp subfolder), then uploads it as a base64
 * data URI. Click hides the canvas, starts the capture and sets wait; Update counts half a second,
 * shows the canvas again and starts PostImage. PostImage puts the image link, or an empty string
 * on failure, in the static Lastresult and sets the static isPostPic, which BarcodeCam.Update
 * polls to encode Lastresult as a QR code and then clears.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading;
using UnityEngine.UI;
using ZXing;
using LitJson;
using UnityEngine.Analytics;


// 截图保存为图片
public class SavePicAndShow : MonoBehaviour {
    public Image myTexAdd;
	public Image bigTex;
	public Transform EWM;
	public Transform can;

    /// <summary>
    /// PostImage appends the imgPath returned by the server to this host to build the link.
    /// </summary>
    string url = "https://api.image-share.example/api/attach/image/add";
	bool wait;
	float timer;
	/// <summary>
	/// Null until the first upload ends, empty after a failed one, otherwise the full image link.
	/// </summary>
	public static string Lastresult = null;
	public static bool isPostPic;
	JsonData dataimage;
	private static AndroidJavaClass obj;

	public static event Action ScreenshotFinishedSaving;
	string base64;

	// The two different types of images
	enum ImageType
	{
		IMAGE = 0,
		SCREENSHOT = 1
	}

	// Save status
	enum SaveStatus
	{
		NOTSAVED = 0,
		SAVED = 1,
		DENIED = 2,
		TIMEOUT = 3
	}

	void Start () {
		timer = 0;
		wait = false;
	}
		
	void Update () {
		
		if (wait) {
			timer += Time.deltaTime;
			// The delay gives GetCapture time to fill base64 before PostImage reads it.
			if (timer >= 0.5) {
				timer = 0;
				can.gameObject.SetActive (true);
				wait = false; 
				StartCoroutine (PostImage ());
			}
		}
	}
		

	//截图保存为图片
	IEnumerator GetCapture(){

		// Pixels are read only after rendering ends, so the canvas hidden in Click stays out of
		// the capture.
		yield return new WaitForEndOfFrame ();

		int width = Screen.width;
		int height = Screen.height;

		Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect(0,0,width,height),0,0,true);
		tex.Apply ();
		byte[] imagebytes = tex.EncodeToPNG ();// 生成png格式的图片
		tex.Compress (false);

		// The previews show this capture's texture from here on, so the previous capture's is released.
		if (myTexAdd.sprite) Destroy (myTexAdd.sprite.texture);
		// Both previews share the same texture, so it is released once at the next capture.
		myTexAdd.sprite = Sprite.Create (tex, new Rect (0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), new Vector2 (0.5f, 0.5f));
		bigTex.sprite = Sprite.Create (tex, new Rect (0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), new Vector2 (0.5f, 0.5f));

		// 字符串 base64 图片
		base64 = Convert.ToBase64String(imagebytes);


		// 保存截图
		string path = Application.persistentDataPath + "/screencapture2.png";
		var fs = new FileStream (path, FileMode.Create);
		fs.Write (imagebytes, 0, imagebytes.Length);
		fs.Close ();

        //截图并保存到手机相册
        string fileExt = ".png";
        // The hour uses a 24-hour clock, so the morning and afternoon of one day give different names.
        string date = DateTime.Now.ToString("HH-mm-ss_dd-MM-yy");
        string screenshotFilename = "MyScreenshot_" + date + fileExt;
        path = "/../../../../DCIM/Camera/" + screenshotFilename;
        Debug.Log("打印路径————" + path);
        Application.CaptureScreenshot("screencapture2.png", 0);
        path = "/../../../../DCIM/Camera/" + screenshotFilename;
        // Elsewhere path keeps the relative DCIM form, and Save writes only on Android.
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the file goes into a subfolder named ScreenshotApp
            string androidPath = Path.Combine("ScreenshotApp", screenshotFilename);

            // This the combination of Application.persistentDataPath and the Android path:
            path = Path.Combine(Application.persistentDataPath, androidPath);
            string pathonly = Path.GetDirectoryName(path);
            Directory.CreateDirectory(pathonly);
        }
		StartCoroutine (Save (imagebytes, "MyScreenshot", path, ImageType.SCREENSHOT));
	}
	public void Click(){
		can.gameObject.SetActive (false);
		StartCoroutine (GetCapture ());
		wait = true;
		BarcodeCam.build = true;
	}
	IEnumerator PostImage(){

		WWWForm form = new WWWForm ();
		// Turns the bare base64 into a data URI, the form the upload field is sent in.
		base64 = "data:image/png;base64," + base64;
		form.AddField ("imgData", base64);
		WWW getdata = new WWW (url, form);
		yield return getdata;
		System.Threading.Thread.Sleep (1000);

		// A failed request still sets isPostPic below, so the QR step runs with the empty
		// Lastresult.
		if (!string.IsNullOrEmpty (getdata.error) || !getdata.isDone) {
			Lastresult = string.Empty;
			print (getdata.error);
		} else {
			Lastresult = getdata.text;
			print (getdata.text);

			dataimage = JsonMapper.ToObject(getdata.text);
			print("Status: " + dataimage["Status"]);
			print("imgPath: " + dataimage["imgPath"]);
				// For example imgPath "/a.png" gives the host followed by "/a.png".
				Lastresult = "https://api.image-share.example" + dataimage ["imgPath"];
				Debug.Log (Lastresult);
		}
		isPostPic = true;
		// From here Close and Open act on the transform BarcodeCam registered in its Start.
		EWM = BarcodeCam.pic;
	}

	public void Close(){
		EWM.gameObject.SetActive (false);
	}

	public void Open(){
		EWM.gameObject.SetActive (true);
	}

	private IEnumerator Wait(float delay){
		// Real time is used so the pause is not affected by Time.timeScale.
		float pauseTarget = Time.realtimeSinceStartup + delay;
		while (Time.realtimeSinceStartup < pauseTarget) {
			yield return null;
		}
	}

	// Save the image to the screenshot folder
	private IEnumerator Save(byte[] bytes, string fileName, string path, ImageType imageType)
	{
		int count = 0;
		SaveStatus saved = SaveStatus.NOTSAVED;

		if (Application.platform == RuntimePlatform.Android) {
			File.WriteAllBytes (path, bytes);

			// Loop until it's finished
			while (saved != SaveStatus.SAVED) {
				// The loop ends at TIMEOUT once count passes 30, after 30 waits of half a second,
				// about 15 seconds.
				count++;

				// 如果请求时间超过15秒则放弃本次尝试
				if (count > 30) {
					saved = SaveStatus.TIMEOUT;
					break;
				}
				yield return StartCoroutine (Wait (0.5f));
			}
		}
	}
}
