/*
 * Write-only wrapper that sets the fill image's fillAmount, which Unity clamps to the 0 to 1
 * range.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private Image _fill;

        public float Value
        {
            set { _fill.fillAmount = value; }
        }
    }
}
