/*
 * Describes one selectable ball as an asset: its localised name, a tier-based price read from
 * remote settings, its sounds, physics, meshes and materials. Build turns an existing object, or a
 * new sphere, into this ball by stripping its children, choosing mesh and material by quality
 * level and attaching optional extra content.
 */
using UnityEngine;
using UnityEngine.Events;

namespace IxdaBex
{
    [CreateAssetMenu(fileName = "Ball", menuName = "Slidey Ball/Ball", order = 1)]
    public class Ball : ScriptableObject
    {
        [System.Serializable]
        public class BallEvent : UnityEvent<Ball>
        {
        }
        public enum BallTier
        {
            Tier1 = 1,
            Tier2 = 2,
            Tier3 = 3
        }

        public string PriceText => Utils.FormatInt(PriceCoins);
        public int PriceCoins { 
            get { 
                // Tier2 gives the key ball-cost-coins-tier2; 1000 coins is returned when the
                // remote setting is absent.
                string key = string.Format("ball-cost-coins-tier{0}", (int)ballTier);
                return RemoteSettings.GetInt(key, 1000);
            }
        }
        public string Name => LocalisationManager.get().GetLocalisedValue(ballKey);

        public string ballKey;

        public AudioClip hitSound;
        public AudioClip ballSound;

        public float mass;
        public Mesh mesh;
        public Mesh lowPolyMesh;
        public PhysicMaterial physicsMaterial;
        public Material renderMaterialLow;
        public Material renderMaterial;
        public BallTier ballTier;
        public Transform additionalData;
        [Range(0, 2)]
        public float pickerRotationSpeed = 1f;


        public GameObject Build(GameObject replace)
        {
            if (replace == null)
            {
                replace = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            }

            // GetComponentsInChildren includes the root itself, which must survive; everything
            // below it is destroyed.
            foreach (Transform t in replace.GetComponentsInChildren<Transform>())
            {
                if (t == replace.transform)
                {
                    continue;
                }

                GameObject.Destroy(t.gameObject);
            }


            // Quality levels 0 and 1 get the low mesh and low material, level 2 the full mesh with
            // the low material, and level 3 and up both full ones.
            if (QualitySettings.GetQualityLevel() < 2)
            {
                replace.GetComponent<MeshFilter>().sharedMesh = lowPolyMesh;
            }
            else
            {
                replace.GetComponent<MeshFilter>().sharedMesh = mesh;
            }

            MeshRenderer renderer = replace.GetComponent<MeshRenderer>();
            if (QualitySettings.GetQualityLevel() < 3)
            {
                renderer.sharedMaterial = renderMaterialLow;
            }
            else
            {
                renderer.sharedMaterial = renderMaterial;
            }

            // replace must carry a MeshFilter, MeshRenderer and Collider, as the sphere primitive
            // does.
            replace.GetComponent<Collider>().sharedMaterial = physicsMaterial;

            if (additionalData != null)
            {
                GameObject.Instantiate(additionalData, replace.transform);
            }

            return replace;
        }
    }
}
