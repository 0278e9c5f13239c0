/*
 * Takes a snapshot of the device at construction, reading Unity's Application and SystemInfo:
 * platform, build version, CPU, memory, GPU, graphics API and language. Capability flags are
 * stored as 1 or 0 rather than as bools.
 */
using System;
using UnityEngine;

[Serializable]
public class HardwareData
{
    public string
        RuntimePlatform,
        Version,
        DeviceModel,
        DeviceName,
        OS,
        CPU,
        GPU,
        GraphicsAPI,
        Language;

    /// <summary>
    /// RAM and GPU_RAM are in megabytes and CPUFreq is in MHz, as SystemInfo reports them.
    /// </summary>
    public int
        CPUCores,
        CPUFreq,
        RAM,
        GPU_RAM,
        ShaderModel,
        Shadows,
        ImageEffects,
        RenderTextures,
        Instancing,
        MaxTextureSize;

    public HardwareData()
    {
        RuntimePlatform     = Application.platform.ToString();
        Version             = Global.BuildSettings.Version;
        DeviceModel         = SystemInfo.deviceModel;
        DeviceName          = SystemInfo.deviceName;
        OS                  = SystemInfo.operatingSystem;
        CPU                 = SystemInfo.processorType;
        CPUCores            = SystemInfo.processorCount;
        CPUFreq             = SystemInfo.processorFrequency;
        RAM                 = SystemInfo.systemMemorySize;
        GPU                 = SystemInfo.graphicsDeviceName;
        GPU_RAM             = SystemInfo.graphicsMemorySize;
        // The shader level is an integer, for example 50 for Shader Model 5.0.
        ShaderModel         = SystemInfo.graphicsShaderLevel;
        GraphicsAPI         = SystemInfo.graphicsDeviceType.ToString();
        Language            = Application.systemLanguage.ToString();
        Shadows             = SystemInfo.supportsShadows ? 1 : 0;
        ImageEffects        = SystemInfo.supportsImageEffects ? 1 : 0;
        // This records support for 3D render textures specifically, not render textures in
        // general.
        RenderTextures      = SystemInfo.supports3DRenderTextures ? 1 : 0;
        Instancing          = SystemInfo.supportsInstancing ? 1 : 0;
        MaxTextureSize      = SystemInfo.maxTextureSize;
    }
}
