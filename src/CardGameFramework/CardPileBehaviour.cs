using UnityEngine;

namespace CardGameFramework
{
    public class CardPileBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Places the deck at 10% from the left and 82% up the screen, just inside the far clip
        /// plane, so it stays visible.
        /// </summary>
        private void Awake()
        {
            //Move the deck to a relative position in screen space
            transform.position =
                Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * .1f, Screen.height*0.82f, Camera.main.farClipPlane - .1f));
        }
    }
}
