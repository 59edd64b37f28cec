/*
 * Fills one player's progress with a level result, gold and stamina, writes it to an XML string
 * and reads it back, printing the values of the copy that was read. Then a text is encrypted and
 * decrypted with AesEncryptor, passing the same salt constant to both calls.
 */
using System;
using UniversalLib;

namespace UniversalLib.Example
{
    /// <summary>
    /// The library's example for a caller: player progress to XML and back, and a text through AesEncryptor.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var progress = new PlayerProgress("player-1");
            progress.Progress["level_1"] = new LevelProgressData("level_1", 120, true, false);
            progress.GoldAmount = 25;
            progress.AddConsumable(ConsumableType.Stamina, 3);

            string xml = progress.SerializeXml();
            PlayerProgress loaded = PlayerProgress.DeserializeXml(xml);
            Console.WriteLine("Saved progress: {0} characters of XML", xml.Length);
            // Every value comes from loaded, not from progress, so the output shows what survived
            // the XML round trip.
            Console.WriteLine("Read back: player {0}, level_1 score {1}, total score {2}, gold {3}, stamina {4}",
                loaded.PlayerId, loaded.Progress["level_1"].Score, loaded.Score, loaded.GoldAmount, loaded.StaminaAmount);

            const string salt = "example-salt";
            // The cipher text is printed before it is decrypted.
            string cipher = AesEncryptor.Encrypt("Hello, LanleLia!", salt);
            Console.WriteLine("Encrypted: {0}", cipher);
            Console.WriteLine("Decrypted: {0}", AesEncryptor.Decrypt(cipher, salt));
        }
    }
}
