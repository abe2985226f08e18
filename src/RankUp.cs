/*
 * Plays a rank-up banner: AnimStart shows five overlay objects, sets the label and the rank sprite
 * (rank 3 uses "rank_3"), then starts the animation and a sound. AnimEnd hides the same objects
 * again.
 */
using UnityEngine;

public class RankUp : MonoBehaviour {

	public GameObject nlFlare;
	public GameObject nlTitle;
	public GameObject nlLabel;
	public GameObject nlBg;
	public GameObject nlRank;

	public Animation rankAnim;
	
	public UILabel rankLabel;
	public UISprite rankRank;
	public AudioClip tadaSound;
	
	public void AnimStart(int newRank,string label) {
		nlFlare.SetActive(true);
		nlTitle.SetActive(true);
		nlBg.SetActive(true);
		nlLabel.SetActive(true);
		nlRank.SetActive(true);
		
		rankLabel.text = label;
		rankRank.spriteName = "rank_" + newRank.ToString();
		
		rankAnim.Play();
		GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayOneShot(tadaSound);
	}
	
	void AnimEnd() {
		nlFlare.SetActive(false);
		nlTitle.SetActive(false);
		nlBg.SetActive(false);
		nlLabel.SetActive(false);
		nlRank.SetActive(false);
	}
}
