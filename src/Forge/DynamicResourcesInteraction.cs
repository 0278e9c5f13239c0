using UnityEngine;

namespace Forge
{
    /// <summary>
    /// Hosts DynamicResourcesLoader's coroutine, as TexturePackerInteraction does for TexturePacker.
    /// </summary>
    public class DynamicResourcesInteraction : MonoBehaviour { }
}
