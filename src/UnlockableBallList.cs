/*
 * Asset listing the Ball skins, built into tiles in list order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ListOfBalls", menuName = "SkinUnlocks/BallList", order = 2)]
public class UnlockableBallList : ScriptableObject 
{
	public List<Ball> Balls;
}
