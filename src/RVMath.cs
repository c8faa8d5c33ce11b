/*
 * Holds static helpers for card scoring and seat-position mapping, with a shared placeCount used
 * by GetPos.
 */
using UnityEngine;
using System;

public class RVMath : MonoBehaviour {

    public static int placeCount;

    /// <summary>
    /// Expects a name of at least three '_'-separated parts, with the suit second and the rank
    /// third. The trump suit adds 100 to the rank value; an unknown rank counts 0. For example, a
    /// trump ten scores 100 + 20 = 120, and a non-trump ace scores 21.
    /// </summary>
    public static int CharToPoints(string cardName)
    {
        int points = 0;
        int cardPoints = -1;

        string[] name = cardName.Split(new char[1] { '_' });

        if (name[1] == GameRevolver.instance.tCard.trumpSuit)
        {
            points = 100;
        }

        switch (name[2])
        {
            case "6": cardPoints = 6; break;
            case "7": cardPoints = 7; break;
            case "8": cardPoints = 8; break;
            case "9": cardPoints = 9; break;
            case "10": cardPoints = 20; break;
            case "J": cardPoints = 12; break;
            case "Q": cardPoints = 13; break;
            case "K": cardPoints = 14; break;
            case "A": cardPoints = 21; break;
            default: cardPoints = 0; break;
        }

        return cardPoints + points;
    }

    /// <summary>
    /// Equals 4 * (pos % placeCount) + pos / placeCount for non-negative pos. With placeCount 2,
    /// pos 0, 1, 2, 3 map to 0, 4, 1, 5. placeCount must be non-zero, or the division throws.
    /// </summary>
    public static int GetPos(int pos)
    {
        return (4*pos - (4*placeCount-1)*(pos/placeCount));
    }
}
