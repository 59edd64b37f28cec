/*
 * Base for popups. Init stores a promise, Close hides the current popup and resolves that promise
 * with its result, and Back closes with false.
 */
using LanleLia.Core;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanleLia.UI
{
	public abstract class PopupBase : AnimatedWindow, IPopup
	{
		public abstract string Name { get; }

		protected Promise<bool> Promise;
		
		public virtual void Init(string textKey, Promise<bool> promise)
		{
			Promise = promise;
		}

		public virtual void Back()
		{
			Close(false);
		}

		protected virtual void Close(bool callbackResult)
		{
			if (IsBeingHidden)
				return;

			ScreenManager.HideCurrentPopup();
			Promise.Resolve(callbackResult);
		}
	}
}
