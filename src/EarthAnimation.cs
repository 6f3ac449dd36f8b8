using UnityEngine;

public class EarthAnimation : MonoBehaviour {

    public float cloudOffsetPerSecond = 0.1f;

    MeshRenderer mr;

	// Use this for initialization
	void Start () {
        mr = GetComponentInParent<MeshRenderer>();
        if (mr == null)
        {
            enabled = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        Vector2 v = mr.material.mainTextureOffset;
        // Lerp from 0 by deltaTime gives cloudOffsetPerSecond times deltaTime while a frame is
        // under one second, so the clouds drift at that rate.
        v.x += Mathf.Lerp(0, cloudOffsetPerSecond, Time.deltaTime);
        mr.material.mainTextureOffset = v;
	}
}
