/*
 * Draws the current round box and rule names, joined by " / ", as an immediate-mode label in the
 * bottom-right corner of the screen.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace LanleLia.UI
{
    internal class RoundNameDrawer : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private float _rectWidth;
        [SerializeField, UsedImplicitly] private float _rectHeight;
        [SerializeField, UsedImplicitly] private float _fontSizeMul;
        [SerializeField, UsedImplicitly] private Color _color;

        private string _prevText;
        
        private void OnGUI()
        {
            // Hidden in Production server builds; always shown in the editor.
            if (!Application.isEditor && AppVersionProfile.Profile.ServerType == ServerController.ServerType.Production)
            {
                return;
            }
            
            // Sizes are screen fractions anchored to the bottom-right: on 1920x1080 with
            // _rectWidth 0.25, the label starts at x 1440 and is 480 wide.
            Rect rect = new Rect(
                Screen.width * (1f - _rectWidth), 
                Screen.height * (1f - _rectHeight), 
                Screen.width * _rectWidth,
                Screen.height * _rectHeight);

            int fontSize = Mathf.RoundToInt(Screen.width * _fontSizeMul);

            // When the game, round box or rule is missing, the text from the last draw is reused,
            // so the label keeps its previous text.
            string text = 
                Core.Game.Current == null || Core.Game.Current.RoundBox == null || Core.Game.Current.Rule == null
                    ? _prevText
                    : Core.Game.Current.RoundBox.name + " / " + Core.Game.Current.Rule.name;

            _prevText = text;

            // GUI.color is global, so it is restored for later drawing in the same pass.
            Color prevColor = GUI.color;
            GUI.color = _color;
            GUI.Label(rect, text, new GUIStyle {fontSize = fontSize});
            GUI.color = prevColor;
        }
    }
}
