/*
 * On Awake, registers a callback that forwards the OneSignal id to ServerController, ignoring the
 * token, and then initializes OneSignal.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace LanleLia.Common
{
    public class OneSignalStarter : MonoBehaviour
    {

        private void Awake()
        {
            OneSignal.idsAvailableDelegate += delegate (string id, string token)
            {
                ServerController.Instance.SetOneSignalID(id);
            };

            OneSignal.StartInit ("YOUR_ONESIGNAL_APP_ID", null)
            .EndInit();


        }

    
    }
}
