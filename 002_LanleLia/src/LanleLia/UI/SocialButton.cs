/*
 * Drives a pair of connect and disconnect buttons and a share action, using delegates supplied
 * through Init, which must be called before any click. After Init, a coroutine shows whichever
 * button fits the connection state, rechecking every 0.25 seconds. Every action marks the buttons
 * busy until its promise settles. Sharing connects first when needed and ends with an Ok popup
 * that reports success or failure.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using RSG;
using ZentaRia.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    internal class SocialButton : MonoBehaviour
    {
        [SerializeField][UsedImplicitly] private GameObject _connectButton;
        [SerializeField][UsedImplicitly] private GameObject _disconnectButton;

        [SerializeField][UsedImplicitly] private Button[] _buttons;

        private Func<bool> _isConnected;
        private Func<IPromise> _connect;
        private Func<IPromise> _disconnect;
        private Func<IPromise<bool>> _share;

        /// <summary>
        /// Busy has no separate field: it is the inverse of the buttons' interactable flag, read
        /// from the first button, so _buttons needs at least one element.
        /// </summary>
        private bool Busy
        {
            get => !_buttons[0].interactable;
            set
            {
                foreach (Button b in _buttons)
                {
                    b.interactable = !value;
                }
            }
        }

        public void Init(Func<bool> isConnected, Func<IPromise> connect, Func<IPromise> disconnect, Func<IPromise<bool>> share)
        {
            _isConnected = isConnected;
            _connect = connect;
            _disconnect = disconnect;
            _share = share;
            Busy = false;
            StartCoroutine(RefreshCoroutine());
        }

        [UsedImplicitly]
        public void ShareClick()
        {
            // Ignores clicks while a previous connect, disconnect or share is still pending.
            if (Busy)
            {
                return;
            }
            Busy = true;

            // Runs once per share attempt; every failure path passes false, so the buttons are
            // always re-enabled and a popup is shown.
            void ShareCallback(bool shared)
            {
                Busy = false;
                ScreenManager.ShowPopup(PopupType.Ok, Localization.Get(shared ? "shared_successfully" : "sharing_failed"));
            }

            if (!_isConnected())
            {
                _connect().Done(()=> {
                    // Connecting can resolve without a connection, so the state is checked again
                    // before sharing.
                    if (_isConnected())
                    {
                        _share().Done(ShareCallback, e => ShareCallback(false));
                    }
                    else
                    {
                        ShareCallback(false);
                    }
                }, e => ShareCallback(false));
            }
            else
            {
                _share().Done(ShareCallback, e => ShareCallback(false));
            }
        }
    
        [UsedImplicitly]
        public void ChangeStateClick()
        {
            if (Busy)
            {
                return;
            }
            Busy = true;
            // Busy is cleared on success and on rejection alike.
            Action action = () => {
                Busy = false;
                // Refreshes the buttons at once instead of waiting up to 0.25 seconds for the
                // coroutine.
                RefreshButton();
            };

            if (_isConnected())
            {
                _disconnect().Done(action, e => action());
            }
            else
            {
                _connect().Done(action, e => action());
            }
        }

        private void RefreshButton()
        {
            _connectButton.SetActive(!_isConnected());
            _disconnectButton.SetActive(_isConnected());
        }

        private IEnumerator RefreshCoroutine()
        {
            // Runs until the component's GameObject is deactivated or destroyed, which stops its
            // coroutines.
            while (true)
            {
                RefreshButton();
                yield return new WaitForSeconds(0.25f);
            }
        }
    }
}
