/*
 * Legacy profile, read and written under the contract name gxProfileData, that bundles cash, the
 * active vehicle, a nickname, a legacy inventory and legacy highscores; the constructor leaves
 * each field at its default.
 */
using System.Runtime.Serialization;

namespace RenviRen
{
    [DataContract(Name="gxProfileData")]
    public class gxLegacyProfileData
    {
        [DataMember]
        public int Cash;

        [DataMember]
        public int ActiveVehicle;

        [DataMember]
        public string Nickname;

        [DataMember]
        public gxLegacyInventoryData Inventory;

        [DataMember]
        public gxLegacyLocalHighscoreData[] Highscores;

        public gxLegacyProfileData()
        {
        }
    }
}
