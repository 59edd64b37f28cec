/*
 * Popup showing localized text that closes with the player's yes or no answer.
 */
using LanleLia.UI;
using JetBrains.Annotations;
using RSG;
using TMPro;
using ZentaRia.Localization;
using UnityEngine;

namespace LanleLia.UI
{
	internal class YesNoPopup : PopupBase
	{
		public override string Name { get { return "Generic Yes No"; } }
		
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private TextMeshProUGUI _text;
		
		public override void Init(string textKey, Promise<bool> callback)
		{
			base.Init(textKey, callback);
			
			// A null key leaves the text already on the component unchanged.
			if(textKey != null)
				_text.text = Localization.Get(textKey);
		}

		[UsedImplicitly]
		public void Click(bool yes)
		{
			// Clicks while the popup is being hidden are ignored, so a second click can't close it
			// again.
			if(IsBeingHidden)
				return;
			
			Close(yes);
		}
	}
}
