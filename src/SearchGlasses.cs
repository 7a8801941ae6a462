/*
 * Filters the catalogue tiles by name and repacks the visible ones by enabling the grid for 0.2 s,
 * the same brief layout pass RunScript uses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SearchGlasses : MonoBehaviour {
    public Text text;
    public GameObject needLayout;
	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        
    }

    public void Search() {
        foreach(var o in RunScript.glassesIconList) {
            // IndexOf here is case-sensitive, and empty search text matches at index 0, so every
            // tile is shown.
            if(o.name.IndexOf(text.text) > -1) {
                o.GetComponent<Image>().gameObject.SetActive(true);
            }
            else {
                o.GetComponent<Image>().gameObject.SetActive(false);
            }
        }
        needLayout.GetComponent<GridLayoutGroup>().enabled = true;
        StartCoroutine(wait());
        Debug.Log(needLayout.GetComponent<GridLayoutGroup>().enabled);
    }
    IEnumerator wait() {
        yield return new WaitForSeconds(0.2f);
        needLayout.GetComponent<GridLayoutGroup>().enabled = false;
    }
}
