/*
 * A clickable channel entry. SetChannel stores the name and shows it in the child Text, and a
 * click asks the scene's ChatGui to show that channel.
 */
namespace Photon.Pun.Demo.Chat
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class ChannelSelector : MonoBehaviour, IPointerClickHandler
    {
        public string Channel;
        public void SetChannel(string channel)
        {
            this.Channel = channel;
            this.GetComponentInChildren<Text>().text = this.Channel;

        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // Looks up the ChatGui anew on every click and uses the first one found.
            FindObjectOfType<ChatGui>().ShowChannel(this.Channel);
        }
    }
}
