/*
 * A pickup that pushes any body staying in its trigger by direction on every physics step and
 * scrolls its texture to show the flow.
 */
namespace IxdaBex
{
    using UnityEngine;

    public class SpeedZone : Pickup
    {
        public Vector3 direction;
        MeshRenderer mr;

        // Use this for initialization
        private void Start()
        {
            this.mr = GetComponentInChildren<MeshRenderer>(true);
        }

        // Update is called once per frame
        private void Update()
        {
            // The shared material is changed, so every renderer using it scrolls too; the offset
            // advances by |direction.x| * 0.02 per second, wrapped into 0 to 1.
            Vector2 offset = this.mr.sharedMaterial.mainTextureOffset;
            offset.y = Mathf.Repeat(Mathf.Abs(this.direction.x) * Time.time * 0.02f, 1f);
            this.mr.sharedMaterial.mainTextureOffset = offset;
        }

        void OnTriggerStay(Collider other)
        {
            other.attachedRigidbody.AddForce(this.direction);

        }
    }
}
