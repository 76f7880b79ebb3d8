/*
 * Drives a SearchLightEffect through three states from LateUpdate. While Active, the light's
 * center tracks a followed transform in screen coordinates; while Finishing, the light grows each
 * frame until its size reaches 3500, and then it is switched off. FollowTransform must be called
 * before the Active state runs, since updateActive reads followTransform.
 */
using UnityEngine;

public class SearchLightController : MonoBehaviour {

	enum State{
		Inactive, Active, Finishing
	}

	public static SearchLightController Instance;

	SearchLightEffect searchLight;
	State currentState;
	Transform followTransform;

	void Awake () {
		Instance = this;
		currentState = State.Inactive;
		searchLight = GetComponent<SearchLightEffect> ();
	}

	void Start(){		
	}

	void LateUpdate(){
		switch (currentState) {
		case State.Inactive:
			break;
		case State.Active:
			updateActive ();
			break;
		case State.Finishing:
			updateFinishing ();
			break;
		}
	}

	void updateActive(){
		searchLight.Center = Camera.main.WorldToScreenPoint (followTransform.position);
	}

	void updateFinishing(){
		// The size grows by a fixed step per frame, not per second, so the speed of the expansion
		// depends on frame rate.
		searchLight.Size += 250f * MyScreen.MULTIPLIER;
		if (searchLight.Size >= 3500f) {
			currentState = State.Inactive;
			searchLight.enabled = false;
		}
	}

	public void SetSize(float size){
		searchLight.Size = size;
	}

	public void FollowTransform(Transform followTransform){
		searchLight.enabled = true;
		this.followTransform = followTransform;
		searchLight.Center = Camera.main.WorldToScreenPoint (followTransform.position);
		currentState = State.Active;
	}

	public void ExpandThenDismiss(){
		currentState = State.Finishing;
	}
}
