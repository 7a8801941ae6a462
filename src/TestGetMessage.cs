using UnityEngine;
using UnityEngine.UI;

public class TestGetMessage : MonoBehaviour {
    public Text showText;
    /// <summary>
    /// Info is static, so one value is shared by every instance.
    /// </summary>
    public static string Info;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

    }
}
