/*
 * A ScriptableObject asset for one unlockable ball skin, with an id, sprite, colors, unlock text
 * key and thresholds for several play statistics, all read through the IUnlockable getters.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "BallData", menuName = "SkinUnlocks/Ball", order = 1)]
public class Ball : ScriptableObject, IUnlockable
{
    public string Id;
    public Sprite MySprite;
    public Color BackgroundColor;
    public Color SpriteColor;
    public string UnlockRequirements;
    public int MinimumPlayCount;
    public int MinimumScoreCount;
    public int MinimumContinueCount;
    public int MinimumContinuousLoginCount;
    public int MinimumGameOverBefore20Count;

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
		// The text receives only the largest of the five thresholds; for example, 0, 3, 0, 0, 0
		// gives 3.
		var max = Mathf.Max (new int[5] { MinimumContinueCount, MinimumPlayCount, MinimumContinuousLoginCount, MinimumGameOverBefore20Count, MinimumScoreCount });
		return LocalizedText.SingletonTextSet.Instance.Format (UnlockRequirements, max);
	}
}
