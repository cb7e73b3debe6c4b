/*
 * Turns a box trigger into a grid of world-space search points on its bottom face, and finds such
 * zones near an observer. Points spaces samples about threshold units apart across the scaled
 * width and depth. Get finds a zone for a GameObject through a static cache, and
 * SearchZoneCache.Reset fills Items through that lookup. Awake must run before the size properties
 * or Points are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoverShooter{
    [RequireComponent(typeof(BoxCollider))]
    public class SearchZone : MonoBehaviour
    {
        BoxCollider _collider;

        /// <summary>
        /// Width and Depth multiply the local collider size by the transform's own scale and leave
        /// out any parent scale.
        /// </summary>
        public float Width{
            get{
                return _collider.size.x * transform.localScale.x;
            }
        }

        public float Depth{
            get{
                return _collider.size.z * transform.localScale.z;
            }
        }

        public float Bottom{
            get{
                return (_collider.bounds.min.y);
            }
        }

        void Awake()
        {
            _collider = GetComponent<BoxCollider>();
        }

        /**
         *  Get a discrete list of search points for this search zone.
         */
        public IEnumerable<Vector3> Points(float threshold)
        {
            float w = Width / threshold;
            float d = Depth / threshold;

            // Example: Width 10 with threshold 3 gives w = 3.33, which rounds to 3 intervals and
            // so 4 samples; a w of 0.5 or less gives one centred sample.
            int wSample = (w <= 0.5f) ? 1 : 1 + (int)(w + 0.5f);
            int dSample = (d <= 0.5f) ? 1 : 1 + (int)(d + 0.5f);
            
            Vector3 point;
            // Points are laid out edge to edge on the bottom face in local space, then
            // TransformPoint applies position, rotation and scale.
            point.y = -(_collider.size.y * 0.5f);

            float iw = _collider.size.x / (wSample - 1);
            float id = _collider.size.z / (dSample - 1);
            for (int i = 0; i < wSample; i++) {
                if(wSample == 1){
                    point.x = 0;
                }else{
                    point.x = i * iw - _collider.size.x * 0.5f;
                }
                
                for (int j = 0; j < dSample; j++){
                    if(dSample == 1){
                        point.z = 0;
                    }else{
                        point.z = j * id - _collider.size.z * 0.5f;
                    }

                    yield return transform.TransformPoint(point);
                }
            }
        }

        private static Dictionary<GameObject, SearchZone> _map = new Dictionary<GameObject, SearchZone>();

        public static SearchZone Get(GameObject gameObject)
        {
            // Null results are cached too, so GetComponent runs once per GameObject.
            if (!_map.ContainsKey(gameObject)){
                _map[gameObject] = gameObject.GetComponent<SearchZone>();
            }
            return _map[gameObject];
        }
    }

    public class SearchZoneCache
    {
        public List<SearchZone> Items = new List<SearchZone>();

        /// <summary>
        /// Clears Items, then keeps zones from trigger colliders on layer 0 within maxDistance;
        /// solid colliders are skipped.
        /// </summary>
        public void Reset(Vector3 observer, float maxDistance){
            Items.Clear();
            foreach (var collider in Physics.OverlapSphere(observer, maxDistance, 1, QueryTriggerInteraction.Collide)){
                if(!collider.isTrigger){
                    continue;
                }
                SearchZone zone = SearchZone.Get(collider.gameObject);
                if (zone != null){
                    Items.Add(zone);
                }
            }
        }
    }

}
