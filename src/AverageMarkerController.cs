/*
 * Places a marker made of a text label and two line renderers under a parent, and tints all three
 * with the active background's sprite color.
 */
using UnityEngine;

public class AverageMarkerController : MonoBehaviour
{
    public TextMesh textMesh;
    public LineRenderer LeftLine;
    public LineRenderer RightLine;

    public void Initialize (Vector3 position, Transform parent)
    {
        var themeColor = UnlockManager.Instance.GetActiveBackground ().GetSpriteColor ();
        // Only the hue comes from the theme; the label keeps its current transparency, and the
        // lines take that same alpha.
        themeColor.a = textMesh.color.a;

        textMesh.color = themeColor;
        LeftLine.startColor = themeColor;
        LeftLine.endColor = themeColor;
        RightLine.startColor = themeColor;
        RightLine.endColor = themeColor;

        gameObject.transform.SetParent (parent);
        gameObject.transform.position = position;
        // The object is shown only after it is parented and moved.
        gameObject.SetActive (true);

    }
}
