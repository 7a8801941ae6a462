using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZXing;
using LitJson;
using UnityEngine.Analytics;


/// <summary>
/// Turns the uploaded picture's link in SavePicAndShow.Lastresult into a 512x512 QR sprite shown on
/// EWM.
/// </summary>
public class BarcodeCam : MonoBehaviour {
    public Texture2D encoded;
	public static bool build = false;
	public Transform EWM;
	public static Transform pic = null;

	private void Take(){
		// color texture; the one from the previous upload is released
		Destroy(this.encoded);
		this.encoded = new Texture2D(512,512);

		// encode barcode
        // UTF-8 lets non-ASCII characters in the link be encoded correctly.
        var opt = new System.Collections.Generic.Dictionary<EncodeHintType, object>(); //增加编码格式设置
        opt.Add(EncodeHintType.CHARACTER_SET, "UTF-8");

        var bitMatrix = new MultiFormatWriter().encode(SavePicAndShow.Lastresult, BarcodeFormat.QR_CODE, 512, 512, opt); 

		// get a texture
		var width = bitMatrix.Width;

		for (var columns = 0 ; columns < width ; columns++) 
		{ 
			for (var rows = 0 ; rows < width ; rows++) 
			{ 
				if(bitMatrix[columns,rows]) 
				{ 
					// SetPixel takes x first, so the inner index is used as the x coordinate.
					this.encoded.SetPixel(rows , columns , Color.black); 
				} 
				else 
				{ 
					this.encoded.SetPixel(rows , columns , Color.white); 
				} 
			}
		}
		// Apply sends the SetPixel changes to the GPU; without it the sprite shows stale pixels.
		this.encoded.Apply();
		EWM.GetComponent<Image> ().sprite = 
			Sprite.Create (this.encoded, new Rect (0, 0,512,512), new Vector2 (0.5f, 0.5f));
	}
		
	void Start () {
		pic = EWM;
	}

	// Update is called once per frame
	void Update () {
		if (SavePicAndShow.isPostPic) {
			Take ();
			build = false;
			// Clearing the flag makes Take run once per finished upload.
			SavePicAndShow.isPostPic = false;
		}
	}
}
