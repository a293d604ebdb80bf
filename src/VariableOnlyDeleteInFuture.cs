/*
 * Holds inspector-set time values, a time-reducer button and texts, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class VariableOnlyDeleteInFuture : ParentMono
{
    [Header("TIme")]
    public bool modTime;
    public GameObject timeReducerButton;
    public Text timeReducerText;
    public int time, timeReducer, timeNetworkReducer, adsWaiteTime;
    public Text timerText;
}
