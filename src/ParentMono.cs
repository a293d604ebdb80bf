/*
 * Base MonoBehaviour that subclasses such as Purchaser inherit. It holds shared game constants,
 * cached WaitForSeconds objects for coroutines, and helpers for choosing boxes, random box ranges
 * and levels. It also formats numbers, word-wrapped lines and clock times. Most helpers read
 * player state through static LocalDB calls, and randomBoxLimitRange is the only state it keeps.
 * Each WaitForSeconds is created once per instance, so coroutines can yield the same object
 * repeatedly.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ParentMono : MonoBehaviour
{
    #region Constant Var
    public const int buyElemanWithAddDelay_Hours = 2;
    public const double doubleCoinProductionValue = 7200;
    public const double maximumDoubleCoinProductionTime = 36000;
    public const float MinimumBgTimeToShowMassage = 1000;
    public const int minimumDelayBetweenAwardBox_Secound = 7200;
    public const int activeRandom_Award_Box_minimumPlayerLevel = 3;
    public const int activeRandom_Award_Box_MinimumDiscoverdEleman = 5;
    public const int openSpecialElemansBeforeMaximumDiscoverd = 3;
    public const int tile_SortLayerId = 1;
    public const int elemanNormal_SortLayerId = 2;
    public const int meshText_SortLayerId = 4;
    public const int elemanDraging_SortLayerId = 5;
    public const int elemanDrop_SortLayerId = 6;
    public const float DelayBetweenElemanMakeCoin = 2.5f;
    public const int delayForShowAdOnOppeningShop = 65;
    public const int levelOfFreeTile = -1;
    #endregion

    #region Serieses
    /// <summary>
    /// Range returned while the increaseRandomBox in-app item is at level 0; SetRandomBoxRange
    /// replaces it.
    /// </summary>
    private Vector2 randomBoxLimitRange = new Vector2(0, 40);
    #endregion

    #region Time Var By Type
    public WaitForSeconds ZeroPointOneWait = new WaitForSeconds(0.1f);
    public WaitForSeconds halfSecoundWait = new WaitForSeconds(0.5f);
    public WaitForSeconds OneSecountWaite = new WaitForSeconds(1);
    public WaitForSeconds TwoSecountWaite = new WaitForSeconds(2);
    public WaitForSeconds TwoAndHalfSecountWaite = new WaitForSeconds(2.5f);
    public WaitForSeconds ThreeSecountWaite = new WaitForSeconds(3);
    public WaitForSeconds sixtySecoundWait = new WaitForSeconds(60);
    public WaitForSeconds tenSecondWaite = new WaitForSeconds(10);
    public WaitForSeconds twentSecoundAwaite = new WaitForSeconds(20);
    #endregion

    public int ReturnLevelOfNormalBox()
    {
        return LocalDB.ReturnBaseElemanInsideNormalBoxes();
    }

    public EnumCollection.boxType ReturnCurrentNormalBox()
    {
        // Maps the stored base level to a boxType; any value outside 0..4, negatives included,
        // falls back to normal_0.
        switch (LocalDB.ReturnBaseElemanInsideNormalBoxes())
        {
            case 0:
                return EnumCollection.boxType.normal_0;
            case 1:
                return EnumCollection.boxType.normal_1;
            case 2:
                return EnumCollection.boxType.normal_2;
            case 3:
                return EnumCollection.boxType.normal_3;
            case 4:
                return EnumCollection.boxType.normal_4;
            default:
                return EnumCollection.boxType.normal_0;

        }
    }

    public Vector2 GetRandomBoxRange()
    {
        int inapplevel = LocalDB.RetuenInAppLevelForThisItem(EnumCollection.inAppType.increaseRandomBox.ToString());

        // At level 0 the field range is used. Otherwise the upper bound comes from LocalDB's
        // stored probability, so a stored 60 gives (0, 60).
        if (inapplevel == 0)
        {
            return randomBoxLimitRange;
        }
        else
        {
            return new Vector2(0, (float)LocalDB.ReturnRandomBoxProbability());
        }
    }

    public void SetRandomBoxRange(Vector2 range)
    {
        randomBoxLimitRange = range;
    }

    public EnumCollection.boxType ReturnBoxType(string box)
    {
        // Enum.Parse is case-sensitive here and throws on a string that names no boxType member.
        return (EnumCollection.boxType)System.Enum.Parse(typeof(EnumCollection.boxType), box);
    }

    public string DoubleToSimple(double val)
    {
        string returned = val.ToString();
        // Picks the largest threshold the value reaches, divides by it and keeps two decimals. For
        // example, 1,234,567 becomes "1.23m", and 2,000 becomes "2.00k" and then "2k" after the
        // strip below.
        if (val >= 1000000000000000000D)
        {
            returned = (val / 1000000000000000000D).ToString("F2") + "qn";
        }
        else if (val >= 1000000000000000D)
        {
            returned = (val / 1000000000000000D).ToString("F2") + "qd";
        }
        else if (val >= 1000000000000D)
        {
            returned = (val / 1000000000000D).ToString("F2") + "t";
        }
        else if (val >= 1000000000D)
        {
            returned = (val / 1000000000D).ToString("F2") + "b";
        }
        else if (val >= 1000000D)
        {
            returned = (val / 1000000D).ToString("F2") + "m";
        }
        else if (val >= 1000D)
        {
            returned = (val / 1000D).ToString("F2") + "k";
        }
        else
        {
            // Values below 1000, negatives included, only get two decimals: 12.5 gives "12.50".
            returned = val.ToString("F2");
        }


        // Strips every ".00", so whole results lose their decimals, while "12.50" keeps its
        // trailing zero.
        returned = returned.Replace(".00", "");
        return returned;
    }

    public int ReturnRandomBoxLevel(int min)
    {
        // The upper bound is three levels below the highest discovered level. Weights count down
        // from maxLevel-1 with a floor of 1, so lower levels are likelier. With min 1 and maxLevel
        // 5, levels 1..5 get weights 4, 3, 2, 1, 1.
        int maxLevel = LocalDB.MaxDiscoveredElemanLevel() - openSpecialElemansBeforeMaximumDiscoverd;

        Dictionary<int, int> probability = new Dictionary<int, int>();
        
        int counter = maxLevel;
        for (int i = min; i <= maxLevel; i++)
        {

            counter--;
            if (counter < 1)
            {
                counter = 1;
            }

            probability.Add(i, counter);

        }
        int result = StaticTools.WeightedRandomizerClasss.From(probability).TakeOne();
        print(result);
        return result;
    }



    public string ReturnSortedLines(string text, int maximumWordInLine, bool ignor = false)
    {
        // The text is trimmed at both ends before any return, including when ignor is true.
        text = text.TrimEnd();
        text = text.TrimStart();
        // sort string line
        List<string> allWords = text.Split(' ').ToList();

        if (ignor)
        {
            return text;
        }
        else if (allWords.Count <= maximumWordInLine)
        {
            return text;
        }
        else
        {
            // Words are grouped maximumWordInLine per line, and the last word of each full group
            // ends with "\n" instead of a space. With a limit of 2, "a b c d e" becomes "a b\nc
            // d\ne " and the final partial line keeps a trailing space.
            int counter = 0;
            string oneLineString = string.Empty;
            string finalString = string.Empty;
            for (int i = 0; i < allWords.Count; i++)
            {
                if (counter < maximumWordInLine - 1)
                {
                    oneLineString += allWords[i] + " ";
                    counter++;
                }
                else
                {
                    oneLineString += allWords[i];

                    finalString += oneLineString + "\n";
                    oneLineString = string.Empty;
                    counter = 0;
                }
            }

            finalString += oneLineString;

            return finalString;
        }
    }

    public string ConvertSecoundToClockFormat(int totalSecound)
    {
        string houres;
        string minutes;

        string secounds = string.Empty;

        // Hours are neither capped at 24 nor padded beyond "00": 3725 seconds gives "1:02:05" and
        // 90000 gives "25:00:00".
        int hour = totalSecound / 3600;
        if (hour <= 0)
        {
            houres = "00";
        }
        else
        {
            houres = hour.ToString();
        }


        if (((totalSecound - (hour * 3600))) / 60 < 10)
        {
            minutes = "0" + ((totalSecound - (hour * 3600)) / 60).ToString();
        }
        else
        {
            minutes = ((totalSecound - hour * 3600) / 60).ToString();
        }


        if ((totalSecound % 60) < 10)
        {
            secounds = "0" + (totalSecound % 60).ToString();
        }
        else
        {
            secounds = (totalSecound % 60).ToString();
        }


        string finalString = houres + ":" + minutes + ":" + secounds;

        return finalString;
    }
}
