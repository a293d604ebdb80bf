/*
 * Inspector data for a panel: its PanelType and a reference to another panel object, for other
 * code to read.
 */
using UnityEngine;

public class PanelID : MonoBehaviour
{
    public EnumCollection.PanelType MyPanelType;
    public GameObject PreviousPanel;
} 
