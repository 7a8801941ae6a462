using UnityEngine;

public class ErWeiMaPageController : MonoBehaviour {
    public Transform EWMPage;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void Click()
    {
        // Each click flips the page between shown and hidden.
        EWMPage.gameObject.SetActive(!EWMPage.gameObject.active);
    }
}
