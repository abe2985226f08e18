/*
 * Lists saved replays from UserPrefs: "ReplayCount" sets how many rows appear, and each row's
 * index is used to find its "Replay{i}_…" keys. A row tap loads the game in replay mode, and
 * delete removes every replay key once the user confirms.
 */
using UnityEngine;

public class ReplaysScript : MonoBehaviour {

	public MenuScript menuScript;
	
	public GameObject arenaObj;
	public GameObject listObj;
	public GameObject listCam;
	public GameObject listOffset;
	public GameObject listItem;
	public GameObject deleteButton;
	public GameObject emptyLabel;
	
	public void Show() {
		arenaObj.SetActive(true);
		listObj.SetActive(true);
		listCam.SetActive(true);
		ListItems();
	}
	
	public void Hide() {
		arenaObj.SetActive(false);
		listObj.SetActive(false);
		listCam.SetActive(false);
	}
	
	void ListItems() {
		// The template row is kept inactive. ClearItems destroys only active children, so the
		// template survives if it sits under listOffset.
		listItem.SetActive(false);
		ClearItems();
		int listCount = UserPrefs.GetInt("ReplayCount");
		bool hasItem = false;
		for(int i=0; i<listCount; i++) {
			GameObject listPrefab = Instantiate(listItem) as GameObject;
			listPrefab.SetActive(true);
			// The object name is the replay index, which BtnReplayItem parses to find that
			// replay's keys.
			listPrefab.name = i.ToString();
			listPrefab.transform.parent = listOffset.transform;
			// Rows are spaced 70 units apart: index 2 sits at y=140. The label is numbered from 1,
			// so index 0 shows "1) name".
			listPrefab.transform.localPosition = new Vector3(0,i*70,0);
			listPrefab.transform.localScale = Vector3.one;
			listPrefab.transform.FindChild("Text").GetComponent<UILabel>().text = (i+1) + ") " + UserPrefs.GetString("Replay"+ i +"_Name");
			hasItem = true;
		}
		if(hasItem) {
			emptyLabel.SetActive(false);
			deleteButton.SetActive(true);
		} else {
			emptyLabel.SetActive(true);
			deleteButton.SetActive(false);
		}
	}
	
	void ClearItems() {
		for(int i = 0; i < listOffset.transform.childCount; i++) {
			if(listOffset.transform.GetChild(i).gameObject.activeSelf) {
				Destroy(listOffset.transform.GetChild(i).gameObject);
			}
		}
	}
	
	void BtnReplayItem(GameObject item) {
		Setting.replayNo = int.Parse(item.name);
		Setting.replayMode = true;
		Setting.currentStadium = UserPrefs.GetInt("Replay" + item.name + "_Stadium");
		menuScript.LoadLevel("Game");
	}
	
	void DeleteItems() {
		int listCount = UserPrefs.GetInt("ReplayCount");
		for(int i=0; i<listCount; i++) {
			UserPrefs.DeleteKey("Replay" + i + "_Name");
			UserPrefs.DeleteKey("Replay" + i + "_Stadium");
			UserPrefs.DeleteKey("Replay" + i + "_Ball");
			UserPrefs.DeleteKey("Replay" + i + "_Forma");
			UserPrefs.DeleteKey("Replay" + i + "_PositionX");
			UserPrefs.DeleteKey("Replay" + i + "_PositionY");
			UserPrefs.DeleteKey("Replay" + i + "_PositionZ");
			UserPrefs.DeleteKey("Replay" + i + "_Distance");
			UserPrefs.DeleteKey("Replay" + i + "_Speed");
			UserPrefs.DeleteKey("Replay" + i + "_Direction");
			UserPrefs.DeleteKey("Replay" + i + "_Level");
			
			UserPrefs.DeleteKey("Replay" + i + "_Fire");
			UserPrefs.DeleteKey("Replay" + i + "_FireNew");
			UserPrefs.DeleteKey("Replay" + i + "_Bonus");
		}
		UserPrefs.SetInt("ReplayCount",0);
		// ListItems clears the rows again, then shows the empty label now that the count is 0.
		ClearItems();
		ListItems();
	}
	
	void BtnDelete() {
		MessageBox.Show(Localization.Get("DConfirm"),MessageBoxType.YesNo,AlertType.Question);
		// ConfirmOk runs only when the user confirms, and it deletes every replay.
		MessageBox.messageOk += ConfirmOk;
	}
	
	void ConfirmOk() {
		DeleteItems();
	}
}
