/*
 * Developer save slots: saves the current game under a numbered slot and loads it back. Each slot
 * stores a serialized save and a small info record in encrypted player prefs. The keys are fixed
 * prefixes with the slot number appended. The info record's level index labels the slot buttons,
 * and only records with version "1" count as present. Outside the editor, on a production server
 * profile, the panel destroys itself.
 */
using System;
using LanleLia.Core;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Utility;
using UnityEngine;

namespace LanleLia.UI
{
    public class DevGameSave : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private TextMeshProUGUI[] _saveTexts;
        [SerializeField, UsedImplicitly] private TextMeshProUGUI[] _loadTexts;

        private const string SaveSlotInfoKey = "s017tbdf8mjxbg17xzionf9a";
        private const string SaveSlotDataKey = "n1nxc95uihb8a0somdy6b7wy";
        
        [Serializable]
        private class SaveInfo
        {
            public string Version;
            public int LevelIndex;
        }
        
        private void Awake()
        {
            if (!Application.isEditor && AppVersionProfile.Profile.ServerType == ServerController.ServerType.Production)
                Destroy(gameObject);
        }

        private void OnEnable()
        {
            RefreshTexts();
        }

        private void RefreshTexts()
        {
            for (int i = 0; i < _saveTexts.Length; i++)
            {
                var info = GetSaveInfo(i);
                // Labels read, for example, "Save to level 4", or "Save to none" for an empty
                // slot.
                var val = info != null ? $"level {info.LevelIndex}" : "none";
                _saveTexts[i].text = $"Save to {val}";
            }
            
            for (int i = 0; i < _loadTexts.Length; i++)
            {
                var info = GetSaveInfo(i);
                var val = info != null ? $"level {info.LevelIndex}" : "none";
                _loadTexts[i].text = $"Load {val}";
            }
        }

        [UsedImplicitly]
        public void SaveToSlot(int slot)
        {
            if (SavedGame.Current == null)
                return;
            
            var saveInfo = new SaveInfo
            {
                LevelIndex = Game.Current.RoundIndex,
                Version = "1"
            };
            
            // Data and info are written under separate keys. The info record is what marks the
            // slot as filled.
            EncryptedPlayerPrefs.SetObject(SaveSlotDataKey + slot, SavedGame.Current.GenerateGameSave());
            EncryptedPlayerPrefs.SetObject(SaveSlotInfoKey + slot, saveInfo);
            // Popups number slots from 1 while keys use the raw slot, so slot 0 is reported as
            // "Slot 1".
            ScreenManager.ShowPopup(PopupType.Ok, $"Slot {slot+1} saved");
            RefreshTexts();
        }

        [UsedImplicitly]
        public void LoadFromSlot(int slot)
        {
            var slotInfo = GetSaveInfo(slot);
            if (slotInfo != null)
            {
                // The stored data is read back as a string and handed to SavedGame. This happens
                // only when a valid info record exists.
                var data = EncryptedPlayerPrefs.GetObject<string>(SaveSlotDataKey + slot);
                SavedGame.SetGameSave(data);
                ScreenManager.ShowPopup(PopupType.Ok, $"Slot {slot+1} loaded");
            }
            else
            {
                ScreenManager.ShowPopup(PopupType.Ok, $"Error loading");
            }
        }

        [CanBeNull]
        private  SaveInfo GetSaveInfo(int slot)
        {
            var saveInfo = EncryptedPlayerPrefs.GetObject<SaveInfo>(SaveSlotInfoKey + slot);
            // A missing record, or any version other than "1", reads as an empty slot.
            return saveInfo != null && saveInfo.Version == "1" ? saveInfo : null;
        }
    }
}
