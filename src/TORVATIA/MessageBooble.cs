using System.Collections;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// A speech bubble that shows a message for a number of seconds and then hides itself. A new
    /// message replaces the old one and starts its own countdown.
    /// </summary>
    public class MessageBooble : MonoBehaviour
    {
        [SerializeField]
        private tk2dTextMesh textMesh;

        private Coroutine hideCoroutine;

        public void ShowBooble(string text, float seconds)
        {
            if (textMesh == null)
                textMesh = gameObject.AddComponent<tk2dTextMesh>();

            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("MessageBooble.ShowBooble : " + text + " for " + seconds + "s");

            textMesh.text = text;
            textMesh.Commit();
            gameObject.SetActive(true);

            if (hideCoroutine != null)
                StopCoroutine(hideCoroutine);
            hideCoroutine = StartCoroutine(hideAfter(seconds));
        }

        private IEnumerator hideAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            hideCoroutine = null;
            gameObject.SetActive(false);
        }
    }
}
