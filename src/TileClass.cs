/*
 * Tracks one board square's index, coordinates, placed Eleman and taken flag, and toggles its
 * highlight border.
 */
using UnityEngine;

public class TileClass: ParentMono
{
    public int index; //table el indexi.
    public Vector2 cordinate; //table el koordinati
    public Transform tile;
    public Eleman eleman;

    public GameObject boarder;

    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// Other classes can read this flag but can only change it through SetPreserveState.
    /// </summary>
    public bool preserve { get; private set; } //o anki atanmısmı ?

    private void Awake()
    {
        // Replaces any renderer assigned in the Inspector with the one on this GameObject.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    private void OnEnable()
    {
        // Every re-enable clears the highlight, so a reused square starts unmarked.
        SetBoarderDeactive();
    }

    #region index
    //set casleri
    public void SetIndex(int tileIndex)
    {
        index = tileIndex;
    }
    public int GetIndex()
    {
        return index;
    }
    #endregion

    #region preserve
    public void SetPreserveState(bool serveState)
    {
        preserve = serveState;
    }
    public void SetParent(Transform pr)
    {
        // Moves the assigned tile Transform, not this component's own transform.
        tile.SetParent(pr);
    }
    #endregion
    public void SetBoarderActive()
    {
        boarder.SetActive(true);
    }
    public void SetBoarderDeactive()
    {
        boarder.SetActive(false);
    }
}
