/*
 * Keeps idle copies of prefabs for reuse. Spawn pops an idle copy of the prefab, or instantiates
 * and records a new one, then activates it and calls OnSpawn on every IPoolable in it, inactive
 * children included. Recycle calls OnRecycle on the same set, deactivates the instance and pushes
 * it onto its prefab's stack. An inactive instance counts as already recycled, so recycling it
 * twice does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PelviVio.Pooling
{
    public class PoolManager : MonoBehaviour
    {
        private readonly Dictionary<GameObject, Stack<GameObject>> _recycled = new Dictionary<GameObject, Stack<GameObject>>();
        private readonly Dictionary<GameObject, GameObject> _prefabs = new Dictionary<GameObject, GameObject>();

        public GameObject Spawn(GameObject prefab)
        {
            Stack<GameObject> recycled;
            GameObject instance;
            // A null prefab makes TryGetValue throw ArgumentNullException.
            if (_recycled.TryGetValue(prefab, out recycled) && recycled.Count > 0)
            {
                instance = recycled.Pop();
            }
            else
            {
                instance = Object.Instantiate(prefab);
                // Only copies made here are recorded, so only they can go back onto a stack.
                _prefabs[instance] = prefab;
            }

            instance.SetActive(true);

            var poolables = instance.GetComponentsInChildren<IPoolable>(true);
            for (int i = 0; i < poolables.Length; i++)
            {
                poolables[i].OnSpawn(this);
            }

            return instance;
        }

        public T Spawn<T>(T prefab) where T : Component
        {
            return Spawn(prefab.gameObject).GetComponent<T>();
        }

        public void Recycle(GameObject instance)
        {
            // null, or already recycled
            if (instance == null || !instance.activeSelf)
            {
                return;
            }

            var poolables = instance.GetComponentsInChildren<IPoolable>(true);
            for (int i = 0; i < poolables.Length; i++)
            {
                poolables[i].OnRecycle(this);
            }

            instance.SetActive(false);

            GameObject prefab;
            // An instance this pool did not spawn is deactivated but not kept.
            if (_prefabs.TryGetValue(instance, out prefab))
            {
                if (!_recycled.ContainsKey(prefab))
                {
                    _recycled[prefab] = new Stack<GameObject>();
                }

                _recycled[prefab].Push(instance);
            }
        }

        public void Recycle<T>(T instance) where T : Component
        {
            if (instance == null)
            {
                return;
            }

            Recycle(instance.gameObject);
        }
    }
}
