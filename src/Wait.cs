using UnityEngine;

public class Wait : MonoBehaviour {
    float timer;
	// Use this for initialization
	void Start () {
        timer = 0;
	}
	
	// Update is called once per frame
	void Update () {
        // Start runs only once, so the timer is reset on hiding, and a reactivated object stays
        // for the full interval again.
        timer += Time.deltaTime;
        if(timer > 1.5f) {
            timer = 0;
            this.gameObject.SetActive(false);
        }
	}
}
