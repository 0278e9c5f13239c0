/*
 * Empty MonoBehaviour that serves only as the host on which TexturePacker starts its coroutine.
 */
using UnityEngine;

public class TexturePackerInteraction : MonoBehaviour { }
