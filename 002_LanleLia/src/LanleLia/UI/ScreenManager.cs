/*
 * Runs all screen and popup navigation for one canvas, using a single live instance that every
 * static member goes through. Screens sit on a stack. A transition is a coroutine that waits for
 * the page-flipper object to be inactive, then sets it active, plays the top screen's hide
 * animation and finally shows the next screen. Popups are queued, and Update opens them one at a
 * time. Update also sends Escape to the current popup, or to the top screen when no popup is
 * shown. Screen and popup objects are created once per prefab, then cached and reactivated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanleLia.Core;
using JetBrains.Annotations;
using RSG;
using ZentaRia.Localization;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    internal class ScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so every static member needs a live ScreenManager
        /// in the scene.
        /// </summary>
        private static ScreenManager _instance;

        [SerializeField][UsedImplicitly] private Canvas _canvas;
        [SerializeField][UsedImplicitly] private GameObject _pageFlipperPrefab;
        [SerializeField][UsedImplicitly] private ScreenTypePrefab[] _screenPrefabs;
        [SerializeField][UsedImplicitly] private PopupTypePrefab[] _popupPrefabs;

        /// <summary>
        /// Filled in Awake from the serialized arrays; ToDictionary throws if two entries share a
        /// type.
        /// </summary>
        private Dictionary<ScreenType, GameObject> _screenPrefabDict;
        private Dictionary<PopupType, GameObject> _popupPrefabDict;

        private GameObject _pageFlipper;
        /// <summary>
        /// Top element is the visible screen; screens below it stay alive but deactivated by
        /// HideScreen.
        /// </summary>
        private Stack<ScreenStackElement> _screenStack = new Stack<ScreenStackElement>();
        /// <summary>
        /// Drained one element per frame by Update, and only while no popup is current.
        /// </summary>
        private Queue<PopupData> _awaitingPopups = new Queue<PopupData>();
        /// <summary>
        /// Maps a prefab to its one instance, so showing the same prefab again reuses the same
        /// GameObject.
        /// </summary>
        private Dictionary<GameObject, GameObject> _existingScreens = new Dictionary<GameObject, GameObject>();

        public static PopupStackElement CurrentPopup { get; private set; }
        public static string TopLevelWindowName { get; private set; }
        /// <summary>
        /// Pops the top element, peeks at the one beneath and pushes the top back, leaving the
        /// stack unchanged; returns null when fewer than two screens are stacked.
        /// </summary>
        public static ScreenStackElement PrevScreen
        {
            get
            {
                if (_instance._screenStack.Count <= 1)
                {
                    return null;
                }
                ScreenStackElement current = _instance._screenStack.Pop();
                ScreenStackElement prev = _instance._screenStack.Peek();
                _instance._screenStack.Push(current);
                return prev;
            }
        }
        /// <summary>
        /// Null when the stack is empty, for example before Start has shown the main menu.
        /// </summary>
        public static ScreenStackElement CurrentScreen => _instance._screenStack.Count > 0 ? _instance._screenStack.Peek() : null;

        private void Awake()
        {
            _instance = this;
            Shader.WarmupAllShaders();
        
            ZentaRia.Utility.JitPrecompiler.ForceJit(System.Reflection.Assembly.GetExecutingAssembly());
            GameStatistics.TryInit();

            _pageFlipper = Instantiate(_pageFlipperPrefab, _canvas.transform);
            // Looked up by type in _ShowScreen and Update; a type missing from the serialized
            // arrays throws KeyNotFoundException there.
            _screenPrefabDict = _screenPrefabs.ToDictionary(p => p.Type, p => p.Prefab);
            _popupPrefabDict = _popupPrefabs.ToDictionary(p => p.Type, p => p.Prefab);

            CanvasScaler scaler = _canvas.GetComponent<CanvasScaler>();
            Vector2 reference = scaler.referenceResolution;
            // Scales the reference width by the screen aspect relative to 9:16. A 9:16 display
            // gives a factor of 1. A 1080x2340 display gives 0.4615 / 0.5625 ≈ 0.82, so the
            // reference width shrinks by that ratio.
            reference.x *= Screen.width / (float)Screen.height / (9.0f / 16.0f);
            scaler.referenceResolution = reference;
        }

        private void Start()
        {
            ShowScreen(ScreenType.MainMenu);
        }

        private void OnDestroy()
        {
            _instance = null;
        }
    
        public static void ShowScreen(ScreenType type)
        {
            _instance.StartCoroutine(_ShowScreen(type));
        }

        private static IEnumerator _ShowScreen(ScreenType type)
        {
            // The page flipper's active flag works as a lock, so a second transition started
            // meanwhile waits here frame by frame.
            while (_instance._pageFlipper.activeSelf)
            {
                yield return null;
            }
            _instance._pageFlipper.SetActive(true);
            // Resumes after the current frame has rendered, so the activated page flipper is on
            // screen before the screens change.
            yield return new WaitForEndOfFrame();
        
            // Stays true when there is no screen to hide, so the very first screen appears without
            // its show animation; otherwise HideScreen overwrites it with what the hidden screen's
            // PlayHideAnimation reports.
            bool skipNextScreenAnimation = true;
            System.Action showAction = () => {
                GameObject prefab = _instance._screenPrefabDict[type];
                GameObject screenGo = InstantiateInCanvasCached(prefab);

                IScreen screen = screenGo.GetComponent<IScreen>();

                // Includes inactive children, so listeners on disabled sub-objects are notified
                // too.
                IScreenActivationListener[] activationListeners = screenGo.GetComponentsInChildren<IScreenActivationListener>(true);
                foreach (IScreenActivationListener activationListener in activationListeners)
                {
                    activationListener.OnScreenActivated();
                }

                if (!skipNextScreenAnimation)
                {
                    screen.PlayShowAnimation();
                }
                // Pushed only after the show steps, so CurrentScreen still names the old screen
                // until the hide promise resolves.
                _instance._screenStack.Push(new ScreenStackElement(type, screen));
            
                Common.AnalyticsHelper.ScreenShown(screen.Name);
                TopLevelWindowName = screen.Name;
            
                // Keeps the page flipper drawn above the screen that InstantiateInCanvasCached
                // just moved to the end.
                _instance._pageFlipper.transform.SetAsLastSibling();
            };

            // The new screen is shown only once the old one's hide promise resolves; Done rethrows
            // a rejection instead of showing.
            if (_instance._screenStack.Count > 0)
            {
                HideScreen(_instance._screenStack.Peek().Screen, out skipNextScreenAnimation)
                    .Done(showAction);
            }
            else
            {
                showAction();
            }
        }
        
        public static void ShowPreviousScreen()
        {
            _instance.StartCoroutine(_ShowPreviousScreen());
        }

        private static IEnumerator _ShowPreviousScreen()
        {
            while (_instance._pageFlipper.activeSelf)
            {
                yield return null;
            }
            _instance._pageFlipper.SetActive(true);
            yield return new WaitForEndOfFrame();
        
            // Popped before hiding, so CurrentScreen already reports the revealed screen while the
            // hide animation runs.
            ScreenStackElement curScreen = _instance._screenStack.Pop();
            HideScreen(curScreen.Screen, out bool skipNextScreenAnimation)
                .Done(()=> {
                    // Reuses the object HideScreen deactivated earlier; unlike _ShowScreen, no
                    // activation listeners are notified here.
                    IScreen prevScreen = _instance._screenStack.Peek().Screen;
                    MonoBehaviour go = prevScreen.AsMonoBehaviour();
                    go.gameObject.SetActive(true);
                    go.transform.SetAsLastSibling();
                    if (!skipNextScreenAnimation)
                    {
                        prevScreen.PlayShowAnimation();
                    }

                    string screenKey = prevScreen.Name;
                    Common.AnalyticsHelper.ScreenShown(screenKey);
                    TopLevelWindowName = screenKey;
            
                    _instance._pageFlipper.transform.SetAsLastSibling();
                });
        }

        public static IPromise<bool> ShowPopup(PopupType type, string textKey = null, params object[] args)
        {
            Promise<bool> promise = new Promise<bool>();

            // With arguments, the key is replaced by its localized text formatted with them.
            // Without arguments, the key is passed to the popup unchanged.
            if (textKey != null && args.Length > 0)
            {
                textKey = string.Format(Localization.GetSafe(textKey), args);
            }

            // The popup is not created here; Update opens it once no other popup is current, and
            // the caller waits on the returned promise.
            _instance._awaitingPopups.Enqueue(new PopupData {
                Type = type,
                TextKey = textKey,
                Promise = promise,
            });
            return promise;
        }

        public static IPromise<bool> ShowWaitPopup(string textKey, IPromise<bool> waitedPromise)
        {
            Promise<bool> promise = new Promise<bool>();
            // Update casts this popup to WaitPopup and hands it waitedPromise.
            _instance._awaitingPopups.Enqueue(new PopupData {
                Type = PopupType.Wait,
                TextKey = textKey,
                Promise = promise,
                WaitedPromise = waitedPromise
            });
            return promise;
        }

        public static void HideAllPopups(PopupType type)
        {
            // Hides the matching current popup and rebuilds the queue without that type; queued
            // popups of other types keep their order.
            if (CurrentPopup != null && CurrentPopup.Type == type)
            {
                HideCurrentPopup();
            }
            if (_instance._awaitingPopups.Any(p => p.Type == type))
            {
                _instance._awaitingPopups = new Queue<PopupData>(_instance._awaitingPopups.Where(p => p.Type != type));
            }
        }

        public static void HideCurrentPopup()
        {
            if (CurrentPopup != null)
            {
                GameObject go = CurrentPopup.Popup;
                // Cleared before the hide animation, so Update can open the next queued popup
                // while this one animates out.
                CurrentPopup = null;
                go.GetComponent<IPopup>().PlayHideAnimation(out _)
                    .Done(() => go.SetActive(false));
            }
        }

        private void Update()
        {
            if (CurrentPopup != null)
            {
                // Re-applied every frame so the current popup is drawn above any screen or page
                // flipper moved to the end later.
                CurrentPopup.Popup.transform.SetAsLastSibling();
            }

            // Escape goes to the popup first; when its Back leaves the object inactive, the popup
            // stops being current so the queue can advance.
            if (CurrentPopup != null && Input.GetKeyDown(KeyCode.Escape))
            {
                CurrentPopup.Popup.GetComponent<IPopup>().Back();
                if (CurrentPopup != null && !CurrentPopup.Popup.activeSelf)
                {
                    CurrentPopup = null;
                }
            }
            else if (_instance._screenStack.Count > 0 && Input.GetKeyDown(KeyCode.Escape))
            {
                _instance._screenStack.Peek().Screen.AsMonoBehaviour().GetComponent<IScreen>().Back();
            }

            // At most one queued popup is opened per frame.
            if (CurrentPopup == null && _awaitingPopups.Count > 0)
            {
                PopupData nextPopup = _awaitingPopups.Dequeue();
                CurrentPopup = new PopupStackElement(nextPopup.Type, InstantiateInCanvasCached(_popupPrefabDict[nextPopup.Type]));
                IPopup popup = CurrentPopup.Popup.GetComponent<IPopup>();
                popup.Init(nextPopup.TextKey, nextPopup.Promise);
                if (nextPopup.Type == PopupType.Wait)
                {
                    ((WaitPopup)popup).Wait(nextPopup.WaitedPromise);
                }
                popup.PlayShowAnimation();
                Common.AnalyticsHelper.ScreenShown(popup.Name);
                TopLevelWindowName = popup.Name;
            }
        }

        private static IPromise HideScreen(IScreen screen, out bool skipNextScreenAnimation)
        {
            // The out value is set synchronously, before the returned promise resolves, so callers
            // can read it inside their Done handlers.
            IPromise result = screen.PlayHideAnimation(out skipNextScreenAnimation);
            result.Then(() => {
                // The screen is deactivated and its listeners are told only if it still reports
                // IsBeingHidden when the hide animation finishes.
                if (screen.IsBeingHidden)
                {
                    MonoBehaviour go = screen.AsMonoBehaviour();
                    if (go.gameObject.activeSelf)
                    {
                        go.gameObject.SetActive(false);
                    }

                    IScreenActivationListener[] activationListeners = go.GetComponentsInChildren<IScreenActivationListener>(true);
                    foreach (IScreenActivationListener activationListener in activationListeners)
                    {
                        activationListener.OnScreenDeactivated();
                    }
                }
            });
            return result;
        }

        private static GameObject InstantiateInCanvasCached(GameObject prefab)
        {
            // Unity's overloaded null check also catches a cached instance that has been
            // destroyed, which is then replaced by a new one.
            if (_instance._existingScreens.TryGetValue(prefab, out GameObject go) && go != null)
            {
                go.SetActive(true);
            }
            else
            {
                go = Instantiate(prefab);
                // worldPositionStays false keeps the prefab's local layout relative to the canvas.
                go.transform.SetParent(_instance._canvas.transform, false);
                _instance._existingScreens[prefab] = go;
            }
            // Moving the object last among its siblings draws it in front of the other canvas
            // children.
            go.transform.SetAsLastSibling();
            return go;
        }

    
        /// <summary>
        /// One stack entry, pairing the requested type with the screen component shown for it.
        /// </summary>
        public class ScreenStackElement
        {
            public ScreenType Type { get; private set; }
            public IScreen Screen { get; private set; }
        
            public ScreenStackElement(ScreenType type, IScreen screen)
            {
                Type = type;
                Screen = screen;
            }
        }

        /// <summary>
        /// Holds the type of the current popup, so HideAllPopups can match it, and the popup's
        /// instantiated object.
        /// </summary>
        public class PopupStackElement
        {
            public PopupType Type { get; private set; }
            public GameObject Popup { get; private set; }
        
            public PopupStackElement(PopupType type, GameObject popup)
            {
                Type = type;
                Popup = popup;
            }
        }

        [System.Serializable]
        private class ScreenTypePrefab
        {
            public ScreenType Type;
            public GameObject Prefab;
        }

        [System.Serializable]
        private class PopupTypePrefab
        {
            public PopupType Type;
            public GameObject Prefab;
        }
    
        /// <summary>
        /// One queued popup request; WaitedPromise is used only for the Wait type.
        /// </summary>
        private class PopupData
        {
            public PopupType Type;
            public string TextKey;
            public Promise<bool> Promise;
            public IPromise<bool> WaitedPromise;
        }
    }
}
