using System.Collections.Generic;
using UnityEngine;

namespace GeoEngine
{
    /// <summary>
    /// A map keyed by 3D offsets. Lookups go through an index of 16³ pages that is allocated only
    /// where keys exist, so a capacity as large as 1024³ costs nothing until it is used. The
    /// entries themselves are also kept in one dictionary, which GetData returns.
    /// </summary>
    public class FastOffsetDictionary<TKey, T> where TKey : struct, IOffset
    {
        private const int PageBits = 4;
        private const int PageSize = 1 << PageBits;
        private const int PageMask = PageSize - 1;

        private class Page
        {
            public readonly T[] Values = new T[PageSize * PageSize * PageSize];
            public readonly bool[] Used = new bool[PageSize * PageSize * PageSize];
            public int Count;
        }

        private readonly Dictionary<long, Page> _index = new Dictionary<long, Page>();
        private readonly Dictionary<TKey, T> _data = new Dictionary<TKey, T>();

        private long _lastPageKey = long.MinValue;
        private Page _lastPage;

        private Texture2D _trace;
        private bool _traceDirty = true;

        /// <summary>
        /// The extent of the key space on each axis, centred on zero. It only sets the area that
        /// TraceTexture draws.
        /// </summary>
        public Offset3 Capacity { get; }

        public FastOffsetDictionary(Offset3 capacity)
        {
            Capacity = capacity;
        }

        public int Count => _data.Count;

        /// <summary>
        /// The number of index pages allocated.
        /// </summary>
        public int IndexCount => _index.Count;

        public T this[TKey key]
        {
            get
            {
                var page = GetPage(key.AsOffset3(), false, out var cell);
                if (page == null || !page.Used[cell]) throw new KeyNotFoundException(key.ToString());
                return page.Values[cell];
            }
            set => Set(key, value, false);
        }

        public bool ContainsKey(TKey key)
        {
            var page = GetPage(key.AsOffset3(), false, out var cell);
            return page != null && page.Used[cell];
        }

        public bool TryGetValue(TKey key, out T value)
        {
            var page = GetPage(key.AsOffset3(), false, out var cell);
            if (page != null && page.Used[cell])
            {
                value = page.Values[cell];
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Throws when the key is already present, as Dictionary.Add does.
        /// </summary>
        public void Add(TKey key, T value)
        {
            Set(key, value, true);
        }

        public bool Remove(TKey key)
        {
            var offset = key.AsOffset3();
            var page = GetPage(offset, false, out var cell);
            if (page == null || !page.Used[cell]) return false;

            page.Used[cell] = false;
            page.Values[cell] = default;
            page.Count--;
            if (page.Count == 0)
            {
                _index.Remove(PageKey(offset));
                _lastPage = null;
                _lastPageKey = long.MinValue;
            }
            _data.Remove(key);
            _traceDirty = true;
            return true;
        }

        public void Clear()
        {
            _index.Clear();
            _data.Clear();
            _lastPage = null;
            _lastPageKey = long.MinValue;
            _traceDirty = true;
        }

        /// <summary>
        /// The live entries. Adding or removing while enumerating it throws, so callers that
        /// change the map copy the keys first.
        /// </summary>
        public Dictionary<TKey, T> GetData()
        {
            return _data;
        }

        /// <summary>
        /// A top view of the key space, one pixel per x/z column of Capacity: white where a
        /// column holds at least one key, grey where only its index page exists, black elsewhere.
        /// It is redrawn only after the map has changed.
        /// </summary>
        public Texture2D TraceTexture()
        {
            if (_trace != null && !_traceDirty) return _trace;

            var width = Mathf.Max(1, Capacity.x);
            var depth = Mathf.Max(1, Capacity.z);
            var halfX = width / 2;
            var halfZ = depth / 2;

            if (_trace == null || _trace.width != width || _trace.height != depth)
            {
                _trace = new Texture2D(width, depth) { filterMode = FilterMode.Point };
            }

            var pixels = new Color[width * depth];
            pixels.Fill(Color.black);

            foreach (var pageKey in _index.Keys)
            {
                var px = Unpack(pageKey >> 42) << PageBits;
                var pz = Unpack(pageKey) << PageBits;
                for (var x = 0; x < PageSize; x++)
                {
                    for (var z = 0; z < PageSize; z++)
                    {
                        var tx = px + x + halfX;
                        var tz = pz + z + halfZ;
                        if (tx >= 0 && tz >= 0 && tx < width && tz < depth) pixels[tz * width + tx] = Color.gray;
                    }
                }
            }

            foreach (var key in _data.Keys)
            {
                var offset = key.AsOffset3();
                var tx = offset.x + halfX;
                var tz = offset.z + halfZ;
                if (tx >= 0 && tz >= 0 && tx < width && tz < depth) pixels[tz * width + tx] = Color.white;
            }

            _trace.SetPixels(pixels);
            _trace.Apply();
            _traceDirty = false;
            return _trace;
        }

        private void Set(TKey key, T value, bool add)
        {
            var page = GetPage(key.AsOffset3(), true, out var cell);
            if (page.Used[cell])
            {
                if (add) throw new System.ArgumentException("An element with the same key already exists: " + key);
            }
            else
            {
                page.Used[cell] = true;
                page.Count++;
                _traceDirty = true;
            }
            page.Values[cell] = value;
            _data[key] = value;
        }

        private Page GetPage(Offset3 offset, bool create, out int cell)
        {
            cell = ((offset.x & PageMask) << (PageBits * 2)) | ((offset.y & PageMask) << PageBits) | (offset.z & PageMask);

            var pageKey = PageKey(offset);
            if (pageKey == _lastPageKey && _lastPage != null) return _lastPage;

            if (!_index.TryGetValue(pageKey, out var page))
            {
                if (!create) return null;
                page = new Page();
                _index.Add(pageKey, page);
            }
            _lastPageKey = pageKey;
            _lastPage = page;
            return page;
        }

        /// <summary>
        /// Page coordinates (floor division by 16) packed 21 bits per axis: x, y, z from high to
        /// low.
        /// </summary>
        private static long PageKey(Offset3 offset)
        {
            const long mask = (1L << 21) - 1;
            return (((long)(offset.x >> PageBits) & mask) << 42)
                 | (((long)(offset.y >> PageBits) & mask) << 21)
                 | ((long)(offset.z >> PageBits) & mask);
        }

        /// <summary>
        /// The signed page coordinate held in the low 21 bits.
        /// </summary>
        private static int Unpack(long bits)
        {
            var value = (int)(bits & ((1L << 21) - 1));
            return value >= 1 << 20 ? value - (1 << 21) : value;
        }
    }
}
