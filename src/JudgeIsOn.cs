/*
 * Each frame, once faceObject has more than two children, sets the static isGlassOn to 1 or 0. The
 * value depends on whether the mesh renderer of the first child of faceObject's third child is
 * enabled; SliptTakePhoto reads this flag.
 */
using UnityEngine;

public class JudgeIsOn : MonoBehaviour {

    public static int isGlassOn;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (GameObject.Find("faceObject").transform.childCount>2)
        {
            //判断是否显示到眼镜
            if (GameObject.Find("Face Pivot").transform.FindChild("faceObject").GetChild(2).GetChild(0).GetComponent<MeshRenderer>().enabled)
            {
                isGlassOn = 1;
            }
            else if (!GameObject.Find("Face Pivot").transform.FindChild("faceObject").GetChild(2).GetChild(0).GetComponent<MeshRenderer>().enabled)
            {
                isGlassOn = 0;
            }
        }

    }
}
