/*
 * Reduces a width and height to a small whole-number aspect ratio, returned as (width part, height
 * part). The overloads differ only in taking a Vector2 and in optionally logging the result.
 */
using UnityEngine;

public static class AspectRatio
{
    public static Vector2 GetAspectRatio(int x, int y)
    {
        float ratio = (float)x / (float)y;
        int tempY = 0;
        // Steps the height part up from 1 until ratio × height, rounded to two decimals, is a
        // whole number. For 1920×1080 the ratio is about 1.7778, and 9 is the first height to give
        // 16.00, so the result is 16:9. y must be non-zero, or no height ever matches.
        do
        {
            tempY++;
        } while (System.Math.Round(ratio * tempY, 2) != Mathf.RoundToInt(ratio * tempY));
        return new Vector2((float)System.Math.Round(ratio * tempY, 2), tempY);
    }

    public static Vector2 GetAspectRatio(Vector2 xy)
    {
        float ratio = xy.x / xy.y;
        int tempY = 0;
        do
        {
            tempY++;
        } while (System.Math.Round(ratio * tempY, 2) != Mathf.RoundToInt(ratio * tempY));
        return new Vector2((float)System.Math.Round(ratio * tempY, 2), tempY);
    }


    public static Vector2 GetAspectRatio(int x, int y, bool debug)
    {
        float ratio = (float)x / (float)y;
        int tempY = 0;
        do
        {
            tempY++;
        } while (System.Math.Round(ratio * tempY, 2) != Mathf.RoundToInt(ratio * tempY));
        if (debug)
        {
            Debug.Log("Aspect ratio is " + ratio * tempY + ":" + tempY + " (Resolution: " + x + "x" + y + ")");
        }
        return new Vector2((float)System.Math.Round(ratio * tempY, 2), tempY);
    }

    public static Vector2 GetAspectRatio(Vector2 xy, bool debug)
    {
        float ratio = xy.x / xy.y;
        int tempY = 0;
        do
        {
            tempY++;
        } while (System.Math.Round(ratio * tempY, 2) != Mathf.RoundToInt(ratio * tempY));
        if (debug)
        {
            Debug.Log("Aspect ratio is " + ratio * tempY + ":" + tempY + " (Resolution: " + xy.x + "x" + xy.y + ")");
        }
        return new Vector2((float)System.Math.Round(ratio * tempY, 2), tempY);
    }
}
