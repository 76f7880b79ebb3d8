/*
 * Asset holding the Background skins; the skins screen builds one tile per entry, in order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ListOfBackgrounds", menuName = "SkinUnlocks/BackgroundList", order = 2)]
public class UnlockableBackgroundList : ScriptableObject
{
	public List<Background> Backgrounds;
}
