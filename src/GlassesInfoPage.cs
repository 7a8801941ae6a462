/*
 * Click toggles the info window and, when it opens, shows the QR sprite registered for
 * BundleGlass.takedGlassesName.
 */
using UnityEngine;

public class GlassesInfoPage : MonoBehaviour {
    public Transform GlassesInfoWindow;
    public Transform toggleImg;
	// Use this for initialization
	void Start () {
	  
	}
	
	// Update is called once per frame
	void Update () {
	   
	}
    //打开详细信息页面
    public void Click() {
        GlassesInfoWindow.gameObject.SetActive(!GlassesInfoWindow.gameObject.active);

        if (GlassesInfoWindow.gameObject.active)
        {
           
                // Throws KeyNotFoundException if BuildMyEWM never registered an image under that
                // name.
                Debug.Log("Name:"+RunScript.toMarketEWM[BundleGlass.takedGlassesName].sprite.name);
                 toggleImg.GetComponent<UnityEngine.UI.Image>().sprite = RunScript.toMarketEWM[BundleGlass.takedGlassesName].sprite;
         
            toggleImg.GetComponent<UnityEngine.UI.Image>().color += new Color(0, 0, 0, 1); 
        }
    }
}
