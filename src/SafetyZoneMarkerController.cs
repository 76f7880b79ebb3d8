/*
 * Places a floor marker under a parent: floors up to 10 show the logo object, and higher floors
 * show the floor number as text. Destroy removes the whole GameObject.
 */
using UnityEngine;

public class SafetyZoneMarkerController : MonoBehaviour {

	public TextMesh textMesh;
	public GameObject LogoImage;

	public void Initialize(int floorNumber, Vector3 position, Transform parent){			
		if (floorNumber <= 10) {
			LogoImage.SetActive (true);
			textMesh.gameObject.SetActive (false);
		} else {		
			LogoImage.SetActive (false);
			textMesh.text = "" + floorNumber;
			textMesh.gameObject.SetActive (true);
		}
		this.gameObject.transform.SetParent (parent);
		this.gameObject.transform.position = position;
		this.gameObject.SetActive (true);
	}

	public void Destroy(){
		Destroy (this.gameObject);
	}
}
