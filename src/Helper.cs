/*
 * Static helpers for parsing underscore-separated integer lists and for placing floor numbers on a
 * grid spaced by SAFETY_INCREMENT. GetBoostStartFloorNumber uses that grid to choose a boost start
 * floor from a high score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Helper
{
    public static List<int> ParseConfigInts(string substring)
    {
        List<int> output = new List<int>();
        List<string> start = substring.Split('_').ToList();

        foreach (string ss in start)
        {
            int number = 0;
            // TryParse sets number to 0 on failure, so invalid or empty pieces become 0. For
            // example, "3__5" yields [3, 0, 5].
            int.TryParse(ss, out number);
            output.Add(number);
        }
        return output;
    }

    public static int GetNextSafetyFloorNumber(int currentFloorNumber)
    {
        // Rounds up to the next multiple of SAFETY_INCREMENT strictly above the current floor. A
        // floor already on a multiple has remainder 0, so it moves up a full step. With a step of
        // 10, 23 gives 30 and 30 gives 40.
        int roundingInt = Constants.SAFETY_INCREMENT - (currentFloorNumber % Constants.SAFETY_INCREMENT);
        int highestNextFloor = currentFloorNumber + roundingInt;

        if (highestNextFloor == currentFloorNumber)
        {
            highestNextFloor = highestNextFloor + Constants.SAFETY_INCREMENT;
        }
        return highestNextFloor;
    }

    public static int GetBoostStartFloorNumber(int highscore)
    {
        if (highscore <= Constants.BOOST_START_HIGHSCORE_BASE)
        {
            // At or below the base high score, the boost always starts at floor 100.
            return 100;
        }

        float farthestFloorPercent = Constants.BOOST_START_END_PERCENTAGE;

        if (highscore >= Constants.BOOST_START_HIGHSCORE_MAX)
        {
            farthestFloorPercent = Constants.BOOST_START_END_PERCENTAGE;
        }
        else
        {
            int range = 800;
            float percentRange = Constants.BOOST_START_END_PERCENTAGE - Constants.BOOST_START_START_PERCENTAGE;
            float valueAtZeroFloors = Constants.BOOST_START_END_PERCENTAGE - percentRange;
            float scaleScore = percentRange / range;
            // Linear interpolation: the percentage equals BOOST_START_START_PERCENTAGE at the base
            // score and rises by equal steps to BOOST_START_END_PERCENTAGE 800 points higher.
            farthestFloorPercent = ((highscore - Constants.BOOST_START_HIGHSCORE_BASE) * scaleScore) + valueAtZeroFloors;
        }

        int farthestFloorNumber = Mathf.CeilToInt(highscore * farthestFloorPercent);
        //Find the previous safety floor down 10, as we have to generate a few floors after the farthest floor
        int safeFloorNumber = Mathf.Min(GetNextSafetyFloorNumber(farthestFloorNumber) - Constants.SAFETY_INCREMENT, 1500);

        return safeFloorNumber;
    }
}
