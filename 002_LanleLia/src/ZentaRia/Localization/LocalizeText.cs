/*
 * Keeps a UI Text or TextMeshPro component on the same object in step with the current language,
 * refreshing on enable and whenever Localization raises OnLocalize.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ZentaRia.Localization
{
	public class LocalizeText : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
			Localize();
		}

		void OnEnable()
		{
			Localization.OnLocalize += Localize;

			Localize();
		}

		void OnDisable()
		{
			Localization.OnLocalize -= Localize;
		}

		private void Localize()
		{
			// A key containing a brace is treated as a format holding several keys, e.g. "{a}:
			// {b}".
			var val = _localizationKey.Contains("{")
				? Localization.GetFormat(_localizationKey)
				: Localization.Get(_localizationKey);

			var text = GetComponent<Text>();

			if (text != null)
			{
				text.text = val;
			}

			var tmpText = GetComponent<TextMeshProUGUI>();
			if (tmpText != null)
			{
				tmpText.text = val;
			}
		}

		[SerializeField]
		[UsedImplicitly(ImplicitUseKindFlags.Assign)]
		[FormerlySerializedAs("_text")]
		private string _localizationKey;
    }
}
