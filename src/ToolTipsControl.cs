using UnityEngine;

public class ToolTipsControl : MonoBehaviour 
{
	public GameObject[] pages;

	private int currentPage = 0;

	void Awake() {
		currentPage = 0;
		ShowToolTip(0);
	}

	public void ShowToolTip(int page = 0) {
		// A missing child throws.
		GameObject popup = Page(page).gameObject;
		popup.SetActive(true);
		currentPage = page;
	}

	/// <summary>
	/// The pages are found by child name ("1Page" for page 0), not through the pages array; null
	/// when there is no such page.
	/// </summary>
	public Transform Page(int page) {
		return transform.Find(string.Format("{0}Page", page + 1));
	}

	public void HideTip() {
        gameObject.SetActive(false);
        Scene.ChangeTo("IntroScene");
	}

	/// <summary>
	/// Hides the page shown and shows the next or previous one. There is no bounds check. Going
	/// past the last page or before the first fails in the lookup.
	/// </summary>
	public void ToggleNext(bool forward = true) {
		Page(currentPage).gameObject.SetActive(false);
		if (forward) currentPage++;
		else currentPage--;

		ShowToolTip( currentPage );
	}

	// Update is called once per frame
	void Update () {
	}
}
