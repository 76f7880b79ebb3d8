/*
 * Holds inspector-assigned text assets for game starts and levels.
 */
using UnityEngine;

public class LevelData : MonoBehaviour
{
    public TextAsset[] GameStartTextAsset;
    public TextAsset[] LevelTextAssets;
}
