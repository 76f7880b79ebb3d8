/*
 * Layout constants for 1080x1920; MULTIPLIER is Screen.height divided by 1920, fixed when the type
 * loads.
 */
using UnityEngine;

public class MyScreen
{
	public const float WIDTH = 1080f;
	public const float HEIGHT = 1920f;
	public static readonly float COLUMN_WIDTH = 54f;
	public static readonly float ROW_HEIGHT = 160f;

	public static readonly float MULTIPLIER = Screen.height / HEIGHT;
}
