/*
 * A left click saves a screenshot to Screenshot/img.png under persistentDataPath. Backspace
 * reloads that file, re-encodes it as JPEG, posts it as form field "img" to a remote detection
 * endpoint and logs the reply. A click must come before Backspace, or there is no file to send.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class GetInfo : MonoBehaviour {
    void Start()
    {

    }

    void Update()
    {
       
        if (Input.GetMouseButtonDown(0)) {
           
            StartCoroutine(GetPhotoOfUser());
        }
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            Debug.Log("Wait");
            StartCoroutine(SendAndGet());
        }
    }

    IEnumerator GetPhotoOfUser()
    {
        Debug.Log("TakePhoto!!!");
 
        string androidPath = Application.persistentDataPath + "/Screenshot/img.png";
        Debug.Log(Application.persistentDataPath + "/Screenshot/img.png");
      
        string pathonly = Path.GetDirectoryName(androidPath);
  
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(pathonly); 
     
        // The screenshot is written at the end of the frame, not during this call.
        Application.CaptureScreenshot(androidPath);
        yield return new WaitForSeconds(0.2f); 
    }
  
    IEnumerator SendAndGet()
    {
        string path = "file://" + Application.persistentDataPath + "/Screenshot/img.png";
 

        WWW img = new WWW(path);
        yield return img;
        // The texture comes from the download, and is released once it has been sent.
        Texture2D texture2D = img.texture;

        byte[] photo = texture2D.EncodeToJPG();

        WWWForm wwwform = new WWWForm();
        wwwform.AddBinaryData("img", photo, "img.jpg");
        WWW getData = new WWW("https://m.faceme.me/api/v2/detection.php?action=detect", wwwform);
        yield return getData;
        Destroy(texture2D);
       Debug.Log(getData.text);
    }
   
}
