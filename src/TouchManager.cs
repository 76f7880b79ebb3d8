/*
 * Keeps a stack of back-key handlers; each Escape press calls the top handler and pops it only
 * when it returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchManager : MonoBehaviour
{
	public static TouchManager Instance;
	private Stack<System.Func<bool>> callbackStack = new Stack<System.Func<bool>>();

	void Awake()
	{
		if (Instance == null) {
			Instance = this;			
		} else {
			// A second TouchManager removes only this component and leaves its GameObject in
			// place.
			Destroy (this);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape) && callbackStack.Count > 0)
		{
			var callback = callbackStack.Peek();
			if (callback ()) {
				callbackStack.Pop ();
			}
		}
	}

	public void RegisterCallback(System.Func<bool> backButtonCallback)
	{
		callbackStack.Push (backButtonCallback);
	}
}
