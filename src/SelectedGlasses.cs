using UnityEngine;
using UnityEngine.UI;

public class SelectedGlasses : MonoBehaviour {
    public Image icon;
    public Text name;
    public Text price;
    public static Sprite sprite;
    public static string s_name;
    public static string s_price;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The texts refresh only when the sprite changes, so set s_name and s_price in the same
        // frame as sprite.
        if(icon.sprite != sprite) {
            icon.sprite = sprite;
            name.text = s_name;
            price.text = s_price;
        }
    }
}
