/*
 * Downloads an image from a URL and shows it as a sprite. It activates this object and shows a
 * loading indicator during the download; on an error, the previous sprite stays.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OnlineImage : MonoBehaviour {
    public GameObject loading;
    public Image image;
	public void DownloadAndShowImage (string url) {
        gameObject.SetActive(true);
        StartCoroutine(downloadAndShow(url));
	}

    IEnumerator downloadAndShow(string url)
    {
        if (string.IsNullOrEmpty(url))
            yield break;
        loading.SetActive(true);
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
            image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        www.Dispose();
        loading.SetActive(false);
    }
}
