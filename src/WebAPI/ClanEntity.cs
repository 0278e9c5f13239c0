/*
 * Clan record filled from JSON by JsonUtility in Clans, so its public field names must match the
 * response keys.
 */
using UnityEngine;
using GeoEngine;

namespace WebAPI {
    [System.Serializable]
    public class ClanEntity {
        public int ID;
        public string Owner;
        public string OwnerNickname;
        public string Title;
        public string ShortTitle;
        public string Description;
        public string Color;
        public int Date;
        public int MembersCount;
        public int Rating;
        public UserExtraEntity[] Members;

        /// <summary>
        /// True when Owner equals Secure.ID.
        /// </summary>
        public bool IsOwned {
            get {
                return Owner == Secure.ID;
            }
        }
    }
}
