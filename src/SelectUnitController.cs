/*
 * Shows or hides the unit picker by toggling its own GameObject.
 */
using UnityEngine;

public class SelectUnitController : MonoBehaviour
{
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }
}
