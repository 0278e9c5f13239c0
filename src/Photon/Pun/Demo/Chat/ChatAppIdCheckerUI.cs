/*
 * Warns when no Chat AppId has been set.
 */
namespace Photon.Pun.Demo.Chat
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Runs in the editor as well as in play mode. Each frame it shows a red warning in Description
    /// while PhotonServerSettings has no Chat AppId, and clears the text once one is set.
    /// </summary>
    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;
        public void Update()
        {
            if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
            {
                this.Description.text = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }
            else
            {
                this.Description.text = string.Empty;
            }
        }
    }
}
