// Stand-in for EZ Object Pools' EZObjectPool: hands out inactive copies of Template, kept as
// children of the pool object. It makes PoolSize copies the first time and one more whenever
// every copy is in use; copies destroyed by the game are skipped.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;

        private readonly List<GameObject> copies = new List<GameObject>();

        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            if (copies.Count == 0)
            {
                for (int i = 0; i < PoolSize; i++)
                {
                    MakeCopy();
                }
            }

            obj = copies.Find(copy => copy != null && !copy.activeSelf);
            if (obj == null)
            {
                obj = MakeCopy();
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return true;
        }

        private GameObject MakeCopy()
        {
            GameObject copy = Instantiate(Template);
            copy.transform.SetParent(transform);
            copy.SetActive(false);
            copies.Add(copy);
            return copy;
        }
    }
}
