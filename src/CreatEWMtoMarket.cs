/*
 * Makes a QR code image for a catalogue entry and keeps it for later display. BuildMyEWM clones
 * rootImg under the object named "EWMZone". Build then encodes the entry's goodId (index 3 of its
 * RunScript.glassesDic list) into a shop URL and draws it into a 512 by 512 sprite. The image is
 * finally registered in RunScript.toMarketEWM under the same assetbundleName key.
 */
using UnityEngine;
using ZXing;
using ZXing.Common;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
 
public class CreatEWMtoMarket : MonoBehaviour {
    public Image rootImg;
    /// <summary>
    /// Set to false in Start, and set to false again by GetMessage.DestroyIcon.
    /// </summary>
    public static bool ewmisBuild;
	// Use this for initialization
	void Start () {
        ewmisBuild = false;
	}
    void OnEnable()
    {
        
    }

	// Update is called once per frame
	void Update () {

         
	}
    /// <summary>
    /// str must already be a key in RunScript.glassesDic and must not yet be in
    /// RunScript.toMarketEWM, whose Add throws on a repeated key.
    /// </summary>
    public void BuildMyEWM(string str) {
        Image image = GameObject.Instantiate(rootImg);
        image.transform.SetParent(GameObject.Find("EWMZone").transform);
        // Parks the clone far off-screen so it does not show where it was created.
        image.rectTransform.position = new Vector3(5000, 5000, 5000);

        Build(image, RunScript.glassesDic[str][3]);
        image.name = RunScript.glassesDic[str][0];
        Debug.Log(str + "  " + RunScript.glassesDic[str][3]);
        // Raises the alpha by 1, so an image cloned fully transparent becomes visible.
        image.color += new Color(0, 0, 0, 1);
        RunScript.toMarketEWM.Add(str, image);
    }

    void Build(Image img, string goodsNum) {
        
        Texture2D t2d = new Texture2D(512, 512);

        BitMatrix bitMatrix;
        string s = "http://www.shop.example/mobile/index.php?r=goods&id=" + goodsNum; 
        Dictionary<EncodeHintType, System.Object> multiFormatWriterOptions = new Dictionary<EncodeHintType, object>();
        multiFormatWriterOptions.Add(EncodeHintType.CHARACTER_SET, "UTF-8"); 
       

        // The requested 512 by 512 size matches the texture, so every matrix cell maps to one
        // pixel.
        bitMatrix = new MultiFormatWriter().encode(s, ZXing.BarcodeFormat.QR_CODE, 512, 512, multiFormatWriterOptions);
        for (int i = 0; i < bitMatrix.Width; i++)
        {
            for (int j = 0; j < bitMatrix.Width; j++)
            {
                if (bitMatrix[i, j] == true)
                    t2d.SetPixel(j, i, Color.black);
                else
                    t2d.SetPixel(j, i, Color.white);
            }
        }
        t2d.Apply();
       
        img.GetComponent<Image>().sprite = Sprite.Create(t2d, new Rect(0, 0, 512, 512), new Vector2(0.5f, 0.5f));
        // The sprite takes the goodId as its name, which GlassesInfoPage logs.
        img.GetComponent<Image>().sprite.name = goodsNum; 
    }

     

}
