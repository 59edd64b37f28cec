using System;
using System.Xml.Serialization;

namespace UniversalLib
{
    [System.Serializable]
    public class PlayerProgress : PlayerProgressBase
    {
        public string PlayerId;

        public PlayerProgress()
        {

        }

        public PlayerProgress(string playerId): this()
        {
            PlayerId = playerId;
        }

        public static PlayerProgress DeserializeXml(string data)
        {
            var progress = Utils.DeserializeXml<PlayerProgress>(data);
            progress.OnDeserialized();
            return progress;
        }

        public string SerializeXml()
        {
            OnSerializing();
            return Utils.SerializeXml(this);
        }
    }
}
