/*
 * Orbits this object around target about the world up axis by 5 degrees each frame. This happens
 * while the left button is held with the pointer above 30% and below 60% of viewport height and
 * aroundToggle on, and the direction depends on whether the pointer is right or left of where the
 * press began. toInfoModel is a shared name-to-transform registry that RunScript.BuildforInfor
 * fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TakeAround : MonoBehaviour {
    Vector2 startPoint;
    float nowDistance;
    public Transform target;

    public static Dictionary<string, Transform> toInfoModel = new Dictionary<string, Transform>();
    public Toggle aroundToggle;
    // Use this for initialization
    void Start () {
        nowDistance = 0;
    }
	
	// Update is called once per frame
	void Update () {
        if(Input.GetMouseButtonDown(0)) {
            startPoint = Input.mousePosition;
        }
        if(Input.GetMouseButton(0)) {
            if(Camera.main.ScreenToViewportPoint(Input.mousePosition).y>0.3f) {
                if(Camera.main.ScreenToViewportPoint(Input.mousePosition).y < 0.6f && aroundToggle.isOn) {
                    if(Input.mousePosition.x > startPoint.x) {
                        // rotation.y is a quaternion component, not an angle: 0.4 equals sin(θ/2),
                        // so turning stops near ±47 degrees.
                        if(gameObject.transform.rotation.y < 0.4) {
                            gameObject.transform.RotateAround(target.position, Vector3.up, 5);
                        }
                    }
                    else if(Input.mousePosition.x < startPoint.x) {
                        if(gameObject.transform.rotation.y > -0.4) {
                            gameObject.transform.RotateAround(target.position, Vector3.up, -5);
                        }
                    }
                }
                
            }

        }
        if(Input.GetMouseButtonUp(0)) {
            nowDistance = 0;
        }
    }
}
