/*
 * Shows the sale button only while a package other than None is set.
 */
using UnityEngine;

public class Sales : MonoBehaviour
{
	public GameObject button;

	public void SetPackage(SalePackage package)
	{
		button.SetActive(package != SalePackage.None);
	}
}
