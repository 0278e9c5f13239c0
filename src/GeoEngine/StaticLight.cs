/*
 * Keeps one Unity point light per block position under a shared StaticLights object. A static
 * table, shared by all instances, maps block IDs to light settings. ProcessLight creates a light
 * when a block's ID is in the table, and DeleteUnusedLights removes lights whose World block no
 * longer has a listed ID. CreateLight removes any light at the same position first, so Lights
 * holds at most one entry per position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GeoEngine
{
    public struct LightParams
    {
        public Color color;
        public int radius;
        public float intensity;

        public LightParams(Color color, int radius, float intensity)
        {
            this.color = color;
            this.radius = radius;
            this.intensity = intensity;
        }
    }

    public class StaticLight
    {
        private GameObject StaticLightingParent;
        private Dictionary<ShortOffset3, Light> Lights = new Dictionary<ShortOffset3, Light>();

        /// <summary>
        /// Shared by every StaticLight, and SetLightBlock adds or overwrites entries. Settings are
        /// copied into each Light when it is created, so a change reaches only lights made
        /// afterwards.
        /// </summary>
        private static Dictionary<byte, LightParams> LightBlocks = new Dictionary<byte, LightParams>();

        public static void SetLightBlock(byte ID, LightParams lightParams)
        {
            if (!LightBlocks.ContainsKey(ID))
            {
                LightBlocks.Add(ID, lightParams);
            }
            else
            {
                LightBlocks[ID] = lightParams;
            }
        }

        public World World { get; private set; }

        public StaticLight(World World)
        {
            this.World = World;
        }

        public void Init()
        {
            // A destroyed parent compares equal to null in Unity, so this finds or recreates the
            // parent. A newly made parent sits at the world origin, so local positions equal world
            // positions.
            if (StaticLightingParent == null)
            {
                this.StaticLightingParent = GameObject.Find("StaticLights");
                if (StaticLightingParent == null)
                {
                    this.StaticLightingParent = new GameObject("StaticLights");
                    StaticLightingParent.transform.position = Vector3.zero;
                }
            }
        }

        public void CreateLight(ShortOffset3 pos, LightParams lightParams)
        {
            Init();
            // Deleting first keeps Lights.Add from throwing on a position that already has a
            // light.
            DeleteLight(pos);
            if (StaticLightingParent != null)
            {
                // The 0.5 offset centres the light in the block cell whose minimum corner is pos.
                var light = new GameObject(pos.ToString())
                {
                    transform = {parent = StaticLightingParent.transform, localPosition = new Vector3(pos.x, pos.y, pos.z) + new Vector3(0.5f, 0.5f, 0.5f)}
                }.AddComponent<Light>();
                light.type = LightType.Point;
                light.color = lightParams.color;
                light.range = lightParams.radius;
                light.intensity = lightParams.intensity;

                Lights.Add(pos, light);
            }
        }

        public void CreateLight(ShortOffset3 pos, Color color, int radius, float intensity)
        {
            CreateLight(pos, new LightParams(color, radius, intensity));
        }

        public Light GetLight(ShortOffset3 pos)
        {
            if (Lights.ContainsKey(pos))
            {
                return Lights[pos];
            }

            return null;
        }

        public void DeleteLight(ShortOffset3 pos)
        {
            if (Lights.ContainsKey(pos))
            {
                // Unity's Destroy takes effect at the end of the frame, while the dictionary entry
                // is removed at once.
                Object.Destroy(Lights[pos].gameObject);
                Lights.Remove(pos);
            }
        }

        public void ProcessLight(ShortOffset3 pos, byte ID)
        {
            if (LightBlocks.ContainsKey(ID))
            {
                CreateLight(pos, LightBlocks[ID]);
            }
        }

        public void DeleteUnusedLights()
        {
            // Positions are collected first because removing from Lights while enumerating it
            // would throw.
            var toDelete = new List<ShortOffset3>();
            foreach (var pair in Lights)
            {
                var pos = pair.Key;
                var block = World.GetBlock(pos.x, pos.y, pos.z);
                if (!LightBlocks.ContainsKey(block.ID))
                {
                    toDelete.Add(pos);
                }
            }

            foreach (var delete in toDelete)
            {
                DeleteLight(delete);
            }
        }
    }
}
