using System;
using UnityEngine;

namespace Forge
{
    /// <summary>
    /// A resource that DynamicResourcesLoader loads in the background; the loader sees only the path
    /// and the loaded flag.
    /// </summary>
    public abstract class DynamicResource
    {
        public string Path { get; protected set; }
        public bool IsLoaded { get; protected set; }

        /// <summary>
        /// Loads synchronously; the loader counts the resource done right after the call.
        /// </summary>
        public abstract void LoadAbstract();
    }

    /// <summary>
    /// A Resources asset queued for loading on construction; until it loads (or when the path holds
    /// nothing) it stands as the fallback.
    /// </summary>
    public class DynamicResource<T> : DynamicResource where T : UnityEngine.Object
    {
        private readonly T _alt;
        private readonly Action<T> _onLoad;
        private T _asset;

        public DynamicResource(string path, T alt, Action<T> onLoad = null)
        {
            Path = path;
            _alt = alt;
            _onLoad = onLoad;
            DynamicResourcesLoader.PushResource(this);
        }

        public override void LoadAbstract()
        {
            _asset = Resources.Load<T>(Path);
            IsLoaded = true;
            _onLoad?.Invoke(Get());
        }

        /// <summary>
        /// The loaded asset, else the fallback; loads on demand when the queue has not reached it yet.
        /// </summary>
        public T Get()
        {
            if (!IsLoaded)
            {
                LoadAbstract();
            }
            return _asset != null ? _asset : _alt;
        }

        public static implicit operator T(DynamicResource<T> resource)
        {
            return resource?.Get();
        }
    }
}
