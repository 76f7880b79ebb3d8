/*
 * Pans the level editor camera with left-mouse drags while the pointer is not over UI. ResetCamera
 * returns it to the position recorded in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelEditorCameraController : MonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 dragStartPosition;

    // Use this for initialization
    void Start ()
    {
        startPosition = this.gameObject.transform.position;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if (Input.GetMouseButtonDown(0))
            {
                Debug.Log("mousePosition: " + Input.mousePosition);
                dragStartPosition = Input.mousePosition;
            }
            else if (dragStartPosition != Vector3.zero)
            {
                Vector3 currentPosition = Input.mousePosition;
                // Previous minus current pointer position moves the camera against the drag. The
                // pixel difference is added directly to the world position.
                Vector3 newPos = dragStartPosition - currentPosition;
                dragStartPosition = currentPosition;

                this.gameObject.transform.position = this.gameObject.transform.position + newPos;
            }
        }
        

        if (Input.GetMouseButtonUp(0))
        {
            dragStartPosition = Vector3.zero;
        }


    }


    public void ResetCamera()
    {
        this.gameObject.transform.position = startPosition;
    }
}
