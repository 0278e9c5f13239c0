/*
 * Shared constants: a network protocol version and the numbers of four scenes.
 */
using UnityEngine;

public class App
{
    public const int NetworkProtocolVersion = 1;

    public const int LauncherScene = 0;
    public const int MenuScene = 1;
    public const int GameScene = 2;
    public const int TestScene = 3;
}
