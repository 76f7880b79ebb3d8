/*
 * A ScriptableObject asset for one unlockable background skin: its id, colors, sprite, text key
 * and per-statistic thresholds, read by the skin list and the unlock dialog through the
 * IUnlockable getters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BackgroundData", menuName = "SkinUnlocks/Background", order = 1)]
public class Background : ScriptableObject, IUnlockable 
{
    public string Id;
    public Color SpriteColor;
	public Sprite MySprite;
	public Color BackgroundColor;
	public string UnlockRequirements;
	public int MinimumSmallJumpCount;
	public int MinimumPlayCount;
	public int MinimumBigFallCount;
	public int MinimumPowerupJumpCount;

	public Color GetBackgroundColor()
	{
		return BackgroundColor;
	}

	public string GetId()
	{
		return Id;
	}

	public Sprite GetSprite()
	{
		return MySprite;
	}

	public Color GetSpriteColor()
	{
		return SpriteColor;
	}

	public string GetUnlockText()
	{
		// Only the largest threshold is passed to the text; for example, thresholds 0, 10, 0, 0
		// give 10.
		var max = Mathf.Max (new int[4] { MinimumBigFallCount, MinimumPlayCount, MinimumSmallJumpCount, MinimumPowerupJumpCount });
		return LocalizedText.SingletonTextSet.Instance.Format (UnlockRequirements, max);
	}
}
