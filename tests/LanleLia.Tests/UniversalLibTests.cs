/*
 * Exercises UniversalLib the way a game client uses it: each test builds a value, usually sends it
 * through a serializer or cipher and back, and asserts what survives. The player-progress tests
 * cover XML saves, consumables held encrypted in memory, and hats remembered per character. The
 * message tests use one shared BinarySerializer for level results, RPC calls with typed arguments,
 * and leaderboard payloads. The rest cover AES helpers, gzip, currency arithmetic, prices held in
 * static state and loaded through a caller's serializer, and natural-order sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UniversalLib;
using UniversalLib.Messages;
using Xunit;

namespace LanleLia.Tests
{
    /// <summary>
    /// UniversalLib as a caller uses it: progress saves, consumables, shop items, serializers, encryption, gzip, RPC messages,
    /// currencies, prices, sorting and leaderboard data, plus the error paths they rest on.
    /// </summary>
    public class UniversalLibTests
    {
        /// <summary>
        /// Shared by the encryption tests, so the cipher and the decrypt call always use the same
        /// salt unless a test changes it on purpose.
        /// </summary>
        private const string Salt = "test-salt-1";

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own serializer.
        /// </summary>
        private readonly BinarySerializer _binary = new BinarySerializer();

        [Fact]
        public void PlayerProgress_XmlRoundTrip_KeepsLevelsConsumablesShopItemsAndFixesSkills()
        {
            var progress = new PlayerProgress("player-1");
            progress.Progress["level_1"] = new LevelProgressData("level_1", 120, true, false);
            progress.Progress["level_2"] = new LevelProgressData("level_2", 30, false, false);
            // Gold is set directly while the booster goes through AddConsumable, so the save must
            // keep both kinds of write.
            progress.GoldAmount = 25;
            progress.AddConsumable(ConsumableType.ScoreBooster, 2);
            // Three slots bought, one more than the two that lead from the base slots to the most skills.
            progress.AddExternalSkillSlot();
            progress.AddExternalSkillSlot();
            progress.AddExternalSkillSlot();
            progress.CustomizeationShopItems.SetItem(ItemType.Character, IngameCurrencyPurchase.Girl);
            progress.CustomizeationShopItems.SetItem(ItemType.Hat, IngameCurrencyPurchase.GirlHatBandana);
            // Two entries for the same character: the round trip is expected to keep only the
            // newer 2021 one and drop the duplicate "Tornado".
            progress.SelectedSkills.Add(new SelectedSkill { Character = IngameCurrencyPurchase.Girl, LastModificationTime = new DateTime(2020, 1, 1), SelectedSkills = new List<string> { "old" } });
            progress.SelectedSkills.Add(new SelectedSkill { Character = IngameCurrencyPurchase.Girl, LastModificationTime = new DateTime(2021, 1, 1), SelectedSkills = new List<string> { "Tornado", "Tornado", "Ripper" } });

            PlayerProgress loaded = PlayerProgress.DeserializeXml(progress.SerializeXml());

            Assert.Equal("player-1", loaded.PlayerId);
            // The total score is derived from the level entries: 120 + 30 = 150, whether or not a
            // level is flagged complete.
            Assert.Equal(150, loaded.Score);
            Assert.Equal(120, loaded.Progress["level_1"].Score);
            Assert.True(loaded.Progress["level_1"].FirstTimeRewardGiven);
            Assert.Equal(25, loaded.GoldAmount);
            Assert.Equal(2, loaded.GetConsumable(ConsumableType.ScoreBooster));
            // Three bought slots on top of the base would pass the limit, so the loaded count is
            // clamped to MaxSkills.
            Assert.Equal(PlayerProgressBase.MaxSkills, loaded.SkillSlots);
            Assert.Equal(IngameCurrencyPurchase.GirlHatBandana, loaded.CustomizeationShopItems.GetItem(ItemType.Hat));
            SelectedSkill skills = Assert.Single(loaded.SelectedSkills);
            Assert.Equal(new[] { "Tornado", "Ripper" }, skills.SelectedSkills);
        }

        [Fact]
        public void Consumables_WhileEncrypted_AreStoredXoredAndReadPlain()
        {
            var progress = new PlayerProgress();
            progress.SilverAmount = 500;

            // Encrypting first means the later AddConsumable and StaminaAmount writes go through
            // the encrypted path.
            progress.TryEncryptConsumables();
            progress.AddConsumable(ConsumableType.Silver, 20);
            progress.StaminaAmount = 3;

            // The raw stored pair must differ from 500 + 20 = 520, while the SilverAmount getter
            // undoes the XOR and returns 520.
            Assert.NotEqual(520, progress.ConsumablesAmountKeyValuePairs.Single(kv => kv.Key == ConsumableType.Silver).Value);
            Assert.Equal(520, progress.SilverAmount);
            progress.TryDecryptConsumables();
            // After decrypting, the pairs are plain and in insertion order: silver first, then
            // stamina.
            Assert.Equal(new[] { 520, 3 }, progress.ConsumablesAmountKeyValuePairs.Select(kv => kv.Value));
        }

        [Fact]
        public void ShopItems_AreEquippedPerCharacter()
        {
            var progress = new PlayerProgress("player-1");
            CustomizationShopItems shop = progress.CustomizeationShopItems;
            shop.SetItem(ItemType.Hat, IngameCurrencyPurchase.MonkHatRedCap);
            Assert.Equal(IngameCurrencyPurchase.MonkHatRedCap, shop.GetItem(ItemType.Hat));
            // Removing the hat from the default character leaves no hat, and GetItem returns null.
            shop.RemoveItem(ItemType.Hat);
            Assert.Null(shop.GetItem(ItemType.Hat));
            shop.SetItem(ItemType.Character, IngameCurrencyPurchase.Girl);
            shop.SetItem(ItemType.Hat, IngameCurrencyPurchase.GirlHatBandana);
            // Removing the character makes the later hat apply to Monk, as the reload shows, while
            // Girl keeps her bandana.
            shop.RemoveItem(ItemType.Character);
            shop.SetItem(ItemType.Hat, IngameCurrencyPurchase.MonkHatRedCap);

            var loaded = PlayerProgress.DeserializeXml(progress.SerializeXml()).CustomizeationShopItems;

            Assert.Equal(IngameCurrencyPurchase.Monk, loaded.GetItem(ItemType.Character));
            Assert.Equal(IngameCurrencyPurchase.MonkHatRedCap, loaded.GetItem(ItemType.Hat));
            loaded.SetItem(ItemType.Character, IngameCurrencyPurchase.Girl);
            // Switching back to Girl brings back her bandana, so per-character hats survive the
            // XML round trip.
            Assert.Equal(IngameCurrencyPurchase.GirlHatBandana, loaded.GetItem(ItemType.Hat));
        }

        [Fact]
        public void BinarySerializer_RoundTripsLibraryTypes()
        {
            var message = new ProgressMessage.LevelCompleteData
            {
                CompleteTimeUtc = new DateTime(2020, 5, 6),
                ConsumablesEarned = new[] { new ProgressMessage.ConsumableData { Type = ConsumableType.Gold, AddedAmount = 7 } }
            };

            // The generic argument tells the serializer which type to read back; the nested
            // ConsumableData array has to come back as well.
            var loaded = _binary.DeserializeBytes<ProgressMessage.LevelCompleteData>(_binary.SerializeToBytes(message));

            Assert.Equal(message.CompleteTimeUtc, loaded.CompleteTimeUtc);
            Assert.Equal(7, loaded.ConsumablesEarned[0].AddedAmount);
        }

        [Fact]
        public void BinarySerializer_RefusesTypeFromAssemblyNotGiven()
        {
            // Foreign is declared in the test assembly, not in one the serializer is set up with.
            byte[] data = _binary.SerializeToBytes(new Foreign());

            // Reading it back must throw SerializationException instead of building an instance of
            // an unexpected type.
            Assert.Throws<SerializationException>(() => _binary.DeserializeBytes<RpcMessage>(data));
        }

        [Fact]
        public void Encryption_RoundTripsTextBytesAndXor()
        {
            string cipher = AesEncryptor.Encrypt("hello world", Salt);
            byte[] bytes = { 1, 2, 3, 250 };

            Assert.NotEqual("hello world", cipher);
            Assert.Equal("hello world", AesEncryptor.Decrypt(cipher, Salt));
            // Includes 250 to check that bytes above 127 come back unchanged.
            Assert.Equal(bytes, AesEncryptor.DecryptBytes(AesEncryptor.EncryptBytes(bytes, Salt), Salt));
            // The CS pair is a separate scheme and gets its own round trip.
            Assert.Equal("plain", AesEncryptor.DecryptCS(AesEncryptor.EncryptCS("plain", Salt), Salt));
        }

        [Fact]
        public void Encryption_WithWrongSalt_DoesNotGiveTheText()
        {
            string cipher = AesEncryptor.Encrypt("hello world", Salt);

            // ThrowsAny also accepts types derived from CryptographicException, such as a padding
            // error.
            Assert.ThrowsAny<CryptographicException>(() => AesEncryptor.Decrypt(cipher, "other-salt"));
            // Unlike Decrypt, DecryptCS must return some value here rather than throw, and that
            // value must not be the original text.
            Assert.NotEqual("plain", AesEncryptor.DecryptCS(AesEncryptor.EncryptCS("plain", Salt), "other-salt"));
        }

        [Fact]
        public void Gzip_RoundTrips()
        {
            // Two hundred copies of the same word give input that compresses well, so the size
            // check below is reliable.
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("card ", 200)));

            byte[] packed = Utils.CompressGzip(data);

            Assert.True(packed.Length < data.Length);
            // 0x1f 0x8b are the gzip magic bytes, so the output is a real gzip stream and not raw
            // deflate.
            Assert.Equal(new byte[] { 0x1f, 0x8b }, packed.Take(2));
            Assert.Equal(data, Utils.DecompressGzip(packed));
        }

        [Fact]
        public void RpcMessage_CallsAndResponses_KeepArgumentTypes()
        {
            var call = new RpcCall("SetMyScore", "OnScore", new object[] { 120L, "name", LeaderboardType.FriendAllTime, null });
            var message = new RpcMessage { DevicePlatform = RpcMessage.Platform.Android };
            message.RpcCalls.Add(call);
            message.RpcResponses.Add(new RpcMessage.RpcResponse(call.ID, 42));

            RpcMessage loaded = _binary.DeserializeBytes<RpcMessage>(_binary.SerializeToBytes(message));

            RpcCall loadedCall = Assert.Single(loaded.RpcCalls);
            Assert.Equal("SetMyScore", loadedCall.FunctionName);
            // The long, the enum and the null argument must keep their exact types, since object
            // equality fails on a boxed int versus a boxed long.
            Assert.Equal(new object[] { 120L, "name", LeaderboardType.FriendAllTime, null }, loadedCall.Args.Select(a => a.Arg));
            Assert.Equal(call.ID, loaded.RpcResponses[0].CallID);
            // The response result is matched to its call only through call.ID.
            Assert.Equal(42, loaded.RpcResponses[0].Result.Arg);
            // A type from neither the core library nor UniversalLib is found among the loaded assemblies.
            Assert.Equal(ZentaRia.Utility.ServerController.ServerType.Local, new RpcCall("SetServer", null, new object[] { ZentaRia.Utility.ServerController.ServerType.Local }).Args[0].Arg);
        }

        [Fact]
        public void CurrencyInfo_AddsSubtractsAndScales()
        {
            var gold = new CurrencyInfo(10, CurrencyInfo.Currency.Gold);

            // Worked value: 2 * (10 + 10) = 40, and 10 * 0.5 = 5, so 40 - 5 = 35, still in gold.
            CurrencyInfo result = 2 * (gold + gold) - gold * 0.5f;

            Assert.Equal(35f, result.Value);
            Assert.Equal(CurrencyInfo.Currency.Gold, result.Type);
        }

        [Fact]
        public void CurrencyInfo_MismatchedCurrencies_AreRefused()
        {
            var gold = new CurrencyInfo(10, CurrencyInfo.Currency.Gold);
            var silver = new CurrencyInfo(10, CurrencyInfo.Currency.Silver);

            // Adding or subtracting different currencies throws instead of mixing their values.
            Assert.Throws<ArgumentException>(() => gold + silver);
            Assert.Throws<ArgumentException>(() => gold - silver);
        }

        [Fact]
        public void IngamePrices_LoadThroughCallersSerializer_FallBackToAndroid()
        {
            var android = new IngamePrices
            {
                Prices = new Dictionary<IngameCurrencyPurchase, Price> { { IngameCurrencyPurchase.SkillSlot4, new Price(100, ConsumableType.Gold) } },
                Products = new Dictionary<IngameCurrencyPurchase, Product> { { IngameCurrencyPurchase.GoldPack1, new Product(ConsumableType.Gold, ConsumablesPackConfig.GoldPack1) } }
            };
            var serializer = new JsonTextSerializer();
            // PlatformsPrices and Current are static, so anything else in the process sees these
            // prices after this test.
            IngamePrices.PlatformsPrices = new Dictionary<RpcMessage.Platform, IngamePrices> { { RpcMessage.Platform.Android, android } };

            // Save and Load only use the text methods here, because the byte methods of
            // JsonTextSerializer throw.
            IngamePrices.Load(IngamePrices.Save(serializer), serializer);
            // Only Android has an entry, so asking for iOS falls back to the Android prices.
            IngamePrices.SetCurrent(RpcMessage.Platform.IOS);

            Assert.Equal(100, IngamePrices.Current.Prices[IngameCurrencyPurchase.SkillSlot4].Value);
            Assert.Equal(ConsumableType.Gold, IngamePrices.Current.Prices[IngameCurrencyPurchase.SkillSlot4].Type);
            // The product's value of 100 comes from the GoldPack1 config passed to Product, not
            // from the price table.
            Assert.Equal(100, IngamePrices.Current.Products[IngameCurrencyPurchase.GoldPack1].Value);
            Assert.Equal(ProductType.GoldPack1, IngamePurchaseToProductTypeMap.Map[IngameCurrencyPurchase.GoldPack1]);
        }

        [Fact]
        public void AlphanumComparator_OrdersNumbersByValue()
        {
            var names = new List<string> { "item10", "item2", "a10", "item12345678901234567890", "item1", "a9zz" };

            names.Sort(new AlphanumComparator());

            // Digit runs compare by value, so "a9zz" comes before "a10"; the last name's 20-digit
            // run is larger than Int64 can hold and still sorts last.
            Assert.Equal(new[] { "a9zz", "a10", "item1", "item2", "item10", "item12345678901234567890" }, names);
        }

        [Fact]
        public void LeaderboardData_TravelsAsRpcResult()
        {
            var data = new LeaderboardDataMessage();
            data.My[LeaderboardType.AllTime] = new LeaderboardPlayerData { Name = "me", Score = 900, Position = 3 };
            // The same player object appears in both My and the list, so the payload holds a
            // shared reference.
            data.LeaderbordNearer[LeaderboardType.AllTime] = new List<LeaderboardPlayerData> { new LeaderboardPlayerData { Name = "top", Score = 1000, Position = 2 }, data.My[LeaderboardType.AllTime] };
            var response = new RpcMessage.RpcResponse("call-1", data);

            // The payload travels boxed as the response's Result and has to be cast back to
            // LeaderboardDataMessage.
            var loaded = (LeaderboardDataMessage)_binary.DeserializeBytes<RpcMessage.RpcResponse>(_binary.SerializeToBytes(response)).Result.Arg;

            Assert.Equal(900, loaded.My[LeaderboardType.AllTime].Score);
            Assert.Equal(new[] { "top", "me" }, loaded.LeaderbordNearer[LeaderboardType.AllTime].Select(p => p.Name));
        }

        /// <summary>
        /// Marked Serializable so the binary serializer can write it, which lets the test reach the
        /// refusal on read.
        /// </summary>
        [Serializable]
        private class Foreign
        {
            public int Value = 1;
        }

        /// <summary>
        /// A caller's text serializer, as IngamePrices expects one from its caller.
        /// </summary>
        private class JsonTextSerializer : ISerializer
        {
            /// <summary>
            /// IncludeFields makes System.Text.Json write and read public fields, which it skips by
            /// default.
            /// </summary>
            private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

            public T DeserializeText<T>(string text) => JsonSerializer.Deserialize<T>(text, Options);

            public string SerializeText<T>(T obj) => JsonSerializer.Serialize(obj, Options);

            /// <summary>
            /// The byte methods throw, so any byte-based call from IngamePrices would make the
            /// prices test fail.
            /// </summary>
            public T DeserializeBytes<T>(byte[] data) => throw new NotSupportedException();

            public byte[] SerializeToBytes<T>(T obj) => throw new NotSupportedException();
        }
    }
}
