/*
 * Shrinks each drag item by its horizontal offset from this object, scaled by 570: an offset of
 * 285 gives d=0.5 and scale 0.9375.
 */
using UnityEngine;

public class ScrollViewScale : MonoBehaviour {

	public UIDragDropItem[] allChildren;

	void Start () {
	    
	}

	void LateUpdate () 
	{		
		allChildren = this.gameObject.GetComponentsInChildren<UIDragDropItem>();
		
		foreach (UIDragDropItem child in allChildren)
		{	
			float d = Mathf.Abs(Mathf.Abs(this.transform.localPosition.x) - Mathf.Abs(child.transform.localPosition.x))/570;
			// Offsets of 0 or of 2 units or more leave the item's current scale unchanged.
			if(d > 0 && d < 2) {
				child.transform.localScale = new Vector3(1-(d/8),1-(d/8),1);
			} 
		}
	}
}
