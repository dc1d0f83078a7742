/*
 * Shows a cross-promotion card from server data on the main menu, or the two regular card buttons
 * when cross promotion is off. Start runs as a coroutine. It sets the name and the store link,
 * downloads the image, and then builds a sprite and reveals it.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class MainMenuXPBehaviour : MonoBehaviour
{
  public Image image;

  private Texture2D texture;

  private string savedPath;

  public GameObject LeftCardButton;
  public GameObject RightCardButton;

  public GameObject xpMenu;
  public TextMeshProUGUI xpAppName;
  public Button xpAppButton; 
  IEnumerator Start()
  {
    // The switch is read once, when Start runs. A later change has no effect on this menu.
    if (!ServerDataController.Instance.IsCrossPromoOn())
    {
      Debug.Log("Cross Promo Off");
      ShowCardsOnMainMenu(false);
      yield break;
    }
    Debug.Log("Cross Promo On");
    ShowCardsOnMainMenu(true);
    xpAppName.text = ServerDataController.Instance.xpName;
    xpAppButton.onClick.AddListener(OpenXpApp);
    string path = ServerDataController.Instance.xpImageURL;
    WWW www = new WWW(path);

    yield return www;
    // The 2x2 size is only a starting size, because LoadImageIntoTexture resizes the texture to
    // fit the downloaded image.
    texture = new Texture2D(2, 2);
    www.LoadImageIntoTexture(texture);
    www.Dispose();

    image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
    // The image is made visible only after the sprite has been assigned.
    image.GetComponent<CanvasGroup>().alpha = 1;
  }

  void OpenXpApp()
  {
    Application.OpenURL(ServerDataController.Instance.xpStoreURL);
  }

  private void ShowCardsOnMainMenu(bool xpOn)
  {
    xpMenu.SetActive(xpOn);
    LeftCardButton.SetActive(!xpOn);
    RightCardButton.SetActive(!xpOn);
  }
}
