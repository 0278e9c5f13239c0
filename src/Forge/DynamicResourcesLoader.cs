/*
 * Loads queued dynamic resources one after another inside a Unity coroutine and reports progress,
 * the resource being loaded and completion. PushResource appends to the shared static queue and,
 * when no pass is running, makes sure a persistent host object exists through InitInteraction and
 * starts LoadAll on it. LoadAll drains the queue from the front, pausing to the end of a frame
 * between batches, then raises OnDone. Progress compares what is left in the queue with the
 * running total of everything pushed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Forge
{
    public class DynamicResourcesLoader
    {
        private static DynamicResourcesInteraction Interaction;
        public static DynamicResource Current { get; private set; }
        public static bool IsRunning { get; private set; }
        public static bool IsDone { get; private set; }

        public static event DoneEvent OnDone;
        //状态变化
        public delegate void DoneEvent();

        /// <summary>
        /// Pending resources in push order; LoadAll always takes index 0 and removes it only after
        /// loading it.
        /// </summary>
        private static List<DynamicResource> LoadQueue = new List<DynamicResource>();
        /// <summary>
        /// Running total of pushed resources, the denominator of Progress; with 4 pushed and 1
        /// still queued Progress is 1 - 1/4 = 0.75.
        /// </summary>
        private static int AllResources = 0;
        public static float Progress
        {
            get
            {
                if (AllResources <= 0)
                {
                    return 1;
                }
                return 1 - ((float)LoadQueue.Count / AllResources);
            }
        }

        internal static void PushResource<T>(DynamicResource<T> resource) where T : UnityEngine.Object
        {
            LoadQueue.Add(resource);
            AllResources += 1;
            // Unity runs a coroutine up to its first yield inside StartCoroutine, so LoadAll sets
            // IsRunning before this call returns and later pushes only join the live queue.
            if (!IsRunning)
            {
                InitInteraction();
                Interaction.StartCoroutine(LoadAll());
            }
        }

        internal static IEnumerator LoadAll()
        {
            IsDone = false;
            IsRunning = true;
            var count = 0;
            while (LoadQueue.Count > 0)
            {
                var res = LoadQueue[0];
                Current = res;
                if (!res.IsLoaded)
                {
                    res.LoadAbstract();
                }
                LoadQueue.RemoveAt(0);

                // Count starts at 0, so the pass yields after the 1st, 21st, 41st... resource,
                // loading up to 20 per frame after the first.
                if ((count % 20) == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
                count++;
            }
            IsDone = true;
            IsRunning = false;

            OnDone?.Invoke();

            yield return null;
        }

        public static void InitInteraction()
        {
            if (Interaction == null)
            {
                string ObjName = "DynamicResourcesInteraction";
                //判断是否当前场景没有这个物体
                if (GameObject.Find(ObjName) == null)
                {
                    var obj = new GameObject();
                    obj.name = ObjName;
                    Interaction = obj.AddComponent<DynamicResourcesInteraction>();
                    // Keeps the host alive across scene loads so a running LoadAll coroutine is
                    // not stopped with the scene.
                    Object.DontDestroyOnLoad(obj);
                }
                else
                {
                    Interaction = GameObject.Find(ObjName).GetComponent<DynamicResourcesInteraction>();
                }
            }
        }
    }
}
