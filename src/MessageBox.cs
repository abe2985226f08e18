/*
 * Keeps one popup per level, reached statically through the instance whose Awake ran last. Show
 * fills and opens the window and clears both callback events, so callers must subscribe after
 * Show. Each button handler takes its callback, dismisses, then invokes it, so a callback can open
 * a new box without that box being closed.
 */
using System;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
	public GameObject window;
	public UILabel label;
	public UISprite icon;
	public GameObject okButton;
	public UILabel okLabel;
	public GameObject cancelButton;
	public UILabel cancelLabel;

	public static event Action messageOk;
	public static event Action messageCancel;

	// The popup of the loaded scene.
	private static MessageBox current;

	void Awake()
	{
		current = this;
	}

	public static void Show(string text, MessageBoxType type, AlertType alert)
	{
		messageOk = null;
		messageCancel = null;
		current.window.SetActive(true);
		current.label.text = text;
		// The icon's sprite is named after the alert: "Question" or "Warning".
		current.icon.spriteName = alert.ToString();
		// Wait shows only Cancel, OnlyOk shows only OK, and YesNo and OkCancel show both buttons.
		current.okButton.SetActive(type != MessageBoxType.Wait);
		current.cancelButton.SetActive(type != MessageBoxType.OnlyOk);
		current.okLabel.text = Localization.Get(type == MessageBoxType.YesNo ? "Yes" : "OK");
		current.cancelLabel.text = Localization.Get(type == MessageBoxType.YesNo ? "No" : "Cancel");
	}

	public static void Dismiss()
	{
		messageOk = null;
		messageCancel = null;
		current.window.SetActive(false);
	}

	public static void DismissAll()
	{
		Dismiss();
	}

	// The OK / Yes button.
	public void BtnOk()
	{
		Action tapped = messageOk;
		Dismiss();
		if(tapped != null)
			tapped();
	}

	// The Cancel / No button.
	public void BtnCancel()
	{
		Action tapped = messageCancel;
		Dismiss();
		if(tapped != null)
			tapped();
	}
}
