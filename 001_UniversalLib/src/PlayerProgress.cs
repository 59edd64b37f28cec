/*
 * Player progress tagged with a player id, written to and read from XML with
 * DataContractSerializer. SerializeXml calls the inherited OnSerializing hook before writing, and
 * DeserializeXml calls OnDeserialized after reading. These calls let the base class prepare and
 * restore its serializable fields around each pass.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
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
            // XmlSerializer skips KeyValuePair's read-only Key and Value and would lose the lists of
            // pairs, so DataContractSerializer writes and reads the progress.
            PlayerProgress progress;
            using (var reader = XmlReader.Create(new StringReader(data)))
                progress = (PlayerProgress)new DataContractSerializer(typeof(PlayerProgress)).ReadObject(reader);
            // Runs after ReadObject, because the hook needs the fields the serializer just filled.
            progress.OnDeserialized();
            return progress;
        }

        public string SerializeXml()
        {
            // Runs before WriteObject so the serializable fields reflect current state.
            OnSerializing();
            using (var text = new Utils.Utf8StringWriter())
            {
                // The XmlWriter is disposed before ToString so all of its buffered output has
                // reached the string writer.
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                    new DataContractSerializer(typeof(PlayerProgress)).WriteObject(writer, this);
                return text.ToString();
            }
        }
    }
}
