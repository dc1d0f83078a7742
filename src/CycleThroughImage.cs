/*
 * Shows one button of a set at a time. A click on the visible button hides all of them and shows
 * the next one, wrapping to the first after the last. It also writes the visible button's sprite
 * name into a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CycleThroughImage : MonoBehaviour
{
	public UnityEngine.UI.Button[] backgroundImage;
	public Text name;
	private int currentIndex;
	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < backgroundImage.Length; i++)
		{
			backgroundImage[i].onClick.AddListener(EnableNextOne);
			backgroundImage[i].gameObject.SetActive(false);
		}
		this.name.text = backgroundImage[currentIndex].gameObject.GetComponent<Image>().sprite.name;
		backgroundImage[currentIndex].gameObject.SetActive(true);
	}

	void EnableNextOne()
	{
		Debug.Log("click");
		for (int i = 0; i < backgroundImage.Length; i++)
		{
			backgroundImage[i].gameObject.SetActive(false);

		}
		currentIndex++;
		// With three buttons, index 2 advances to 3 and then wraps back to 0.
		if (currentIndex >= backgroundImage.Length)
		{
			currentIndex = 0;
		}
		this.name.text = backgroundImage[currentIndex].gameObject.GetComponent<Image>().sprite.name;
		backgroundImage[currentIndex].gameObject.SetActive(true);
	}
}
