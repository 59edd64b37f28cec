/*
 * Shows the current rule text: ChangeRule fires the animator's hide trigger, and OnBeginShow,
 * invoked by name, loads GameScreen's rule text afresh.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace LanleLia.UI
{
	internal class RuleDisplay : MonoBehaviour
	{
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _ruleText;

		private Animator _animator;

		private void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		public void ChangeRule()
		{
			_animator.SetTrigger("hide");
		}

		[UsedImplicitly]
		private void OnBeginShow()
		{
			_ruleText.text = GameScreen.RuleText;
		}
	}
}
