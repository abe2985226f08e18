using UnityEngine;

public class QuitScreen : MonoBehaviour {

	/// <summary>
	/// Set as soon as an open or close starts, before its animation finishes.
	/// </summary>
	public bool isWindowOpen;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void BtnClose(){
		isWindowOpen = false;
		animation.Play ("popup_close");
	}

	public void BtnOpen(){
		isWindowOpen = true;
		animation.Play ("popup_open");
	}

	public void QuitYes(){
		Application.OpenURL(Setting.quitGameUrl);	
	}

	public void QuitNo(){
		Application.Quit();
	}
}
