/*
 * Clears the public ShowNewWindow flag each time the object is enabled.
 */
using UnityEngine;

namespace LanleLia.UI
{
  public class NewWindowStarter : MonoBehaviour
  {
    public bool ShowNewWindow;

    private void OnEnable()
    {
      ShowNewWindow = false;
    }
  }
}
