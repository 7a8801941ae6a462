using UnityEngine;

public class Wait : MonoBehaviour {
    float timer;
	// Use this for initialization
	void Start () {
        timer = 0;
	}
	
	// Update is called once per frame
	void Update () {
        // Start runs only once, so the timer is not reset on reactivation and the object hides
        // again at once.
        timer += Time.deltaTime;
        if(timer > 1.5f) {
            this.gameObject.SetActive(false);
        }
	}
}
