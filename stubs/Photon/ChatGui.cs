// Stand-in for the Photon PUN 2 chat demo's ChatGui (outside code), with the one member ChannelSelector calls.
namespace Photon.Pun.Demo.Chat
{
    public class ChatGui : UnityEngine.MonoBehaviour
    {
        /// <summary>The demo switches its chat view to this channel; the game draws no such view.</summary>
        public void ShowChannel(string channelName) { }
    }
}
