/*
 * Runs the merge board. Start restores each tile's saved box from LocalDB by index and builds a
 * shuffled copy of the grid that is used to pick free tiles. A press in Update raycasts to a tile
 * and can select only an open box. The EventSystems drag callbacks move it with the pointer, and
 * release in MouseButtonUp raycasts at the element's position to choose a merge, swap, move or
 * return. Selection state is shared across these methods and cleared after each outcome. Each
 * outcome also marks the affected tiles in LocalDB as none/-1 before spawning new elements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GrideManager : ParentMono, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Two matching open boxes at this level or above are swapped instead of merged, so 37 is the
    /// highest level a merge can produce.
    /// </summary>
    public int maxCarLevel = 37;

    /// <summary>
    /// Tile order is the index used for each tile's saved entry in LocalDB's "grideTileState"
    /// array.
    /// </summary>
    public List<TileClass> grid = new List<TileClass>();

    public LayerMask raycastMask;

    TileClass selectedTileClass;
    Eleman selectedEleman;

    public Transform dragTargetEleman;

    Vector2 lastTouchedPosition;
    Vector3 startPosition;
    Vector3 offsetToMouse;

    float zDistanceToCamera;
    

    public static GrideManager Instance { get; private set; }
   
    /// <summary>
    /// True from the press on a draggable open box until release; it gates the drag callbacks and
    /// blocks a new selection.
    /// </summary>
    bool allowDrage;
    bool cliecked;

    void Awake()
    {
        Instance = this;
        
    }
   
    private void Start()
    {
        SetGrideLevel();
        InitializeGride ();

       
        mergeSound = 0.15f;
        lastMergeTime = Time.time;
    }

    /// <summary>
    /// A random permutation of grid, fixed for the session, so free-tile picks are scattered but
    /// repeatable.
    /// </summary>
    List<TileClass> shuffledGrid;

    void InitializeGride ()
    {
        // Restores the board from the saved array position by position; a tile is spawned only
        // when its saved "box" is not none.
        for (int i = 0; i < grid.Count; i++)
        {
            grid[i].SetIndex(i);

            //get if this tile has a eleman
            if (LocalDB.playergameInfoJson["grideTileState"][i]["box"].Value != EnumCollection.boxType.none.ToString())
            {
                Vector3 pos = grid[i].transform.position;
                // The element is placed 0.1 in front of its tile along z.
                pos.z -= 0.1f;
                 int level = LocalDB.playergameInfoJson["grideTileState"][i]["level"].AsInt;
                BoxSpawner.Instance.SpawnThisElemanDirect_InPos(grid[i], level,pos,false,ReturnBoxType(LocalDB.playergameInfoJson["grideTileState"][i]["box"].Value));
            }


           

        }

        shuffledGrid = new List<TileClass>();
        shuffledGrid.AddRange(grid);

        // Fisher–Yates shuffle: each slot t is swapped with a random slot from t to the end, where
        // the int Random.Range upper bound is exclusive.
        for (int t = 0; t < shuffledGrid.Count; t++)
        {
            TileClass tmp = shuffledGrid[t];
            int r = Random.Range(t, shuffledGrid.Count);
            shuffledGrid[t] = shuffledGrid[r];
            shuffledGrid[r] = tmp;
        }
    }

    public void SpawnBackgroundBoxex (float backgroundTime)
    {

        // One box per full 10 seconds in background, with the fraction dropped; for example, 35 s
        // gives 3 boxes.
        int numberOfBoxes = (int)(backgroundTime / 10);

        for(int i =0;i< numberOfBoxes; i++)
        {

            TileClass tileClass = Instance.ReturnFreeTile();

            // Stops early once the board has no free tile left, so surplus boxes are simply not
            // spawned.
            if (tileClass == null) return;

            BoxSpawner.Instance.Spawn_normal_Box(tileClass,true);

            GameEventBroadCaster.OnUIChanged(EnumCollection.UIElement.tapSlider);
        }

    }

    public void SetGrideLevel()
    {
        // At or above the configured level count, the grid is left as it is.
        if(int.Parse(LocalDB.playerLevel) >= LocalDB.ReturnGameLevelsCount())
        {
            return;
        }

        AudioPlayer.Instance.PlayThisSoundEffect(8, 1f);

        // The grid level is the player level plus one; for example, playerLevel "2" moves the
        // animation to time 3.
        GrideAnimatorController.Instance.SetGrideLevel(int.Parse(LocalDB.playerLevel) + 1);
        
    }

    /// <summary>
    /// Returns the last tile in grid order whose element has this level, or null when there is
    /// none.
    /// </summary>
    public TileClass IsThereThisElemanOnTable(int eleman_id)
    {
        TileClass foundTile = null;

        for (int i = 0; i < grid.Count; i++)
        {
            if(grid[i].eleman != null )
                if(grid[i].eleman.elementLevel == eleman_id)
                {
                    foundTile = grid[i];
                }
        }

        return foundTile;
    }

    public bool IsThisElemanFree(int tileIndex)
    {
        // True only for a tile that holds an element whose box type is openBox or none; an empty
        // tile gives false.
        if (grid[tileIndex].eleman != null)
            if (grid[tileIndex].eleman.GetBoxType() == EnumCollection.boxType.openBox || grid[tileIndex].eleman.GetBoxType() == EnumCollection.boxType.none)
                return true;
            else return false;
        else return false;
    }

    public void AddTile()
    {
        if (int.Parse(LocalDB.playerLevel) >= LocalDB.ReturnGameLevelsCount())
        {
            return;
        }

       

        GrideAnimatorController.Instance.AddFreeTile();
    }


    /// <summary>
    /// Returns the first tile in shuffled order that is active, empty and not preserved, or null if
    /// every tile fails these checks.
    /// </summary>
    public TileClass ReturnFreeTile()
    {
        for (int i = 0; i < shuffledGrid.Count; i++)
        {
            if (shuffledGrid[i] != null)
                if (shuffledGrid[i].gameObject.activeSelf)
                    if (shuffledGrid[i].eleman == null)
                        if (!shuffledGrid[i].preserve)
                        
                        return shuffledGrid[i];
        }

        return null;
    }

    /// <summary>
    /// Uses the same conditions as ReturnFreeTile over the unshuffled grid, but checks the activity
    /// of the tile's tile object.
    /// </summary>
    public int GameTotalFreeTiles()
    {
        int count = 0;

        for (int i = 0; i < grid.Count; i++)
        {
            if (grid[i] != null)
                if (grid[i].tile.gameObject.activeSelf)
                    if (grid[i].eleman == null)
                        if (!grid[i].preserve)
                          
                            count++;
        }

        return count;
    }

    void Update()
    {
        // A new selection starts only on a press while no drag is active.
        if (Input.GetMouseButtonDown(0) && !allowDrage)
        {
            // After the merge guide, an open guide panel blocks board input.
            if (GuidClass.Instance != null)
                if (LocalDB.ReturnGuidIndex() > (int)EnumCollection.GuidIndex.MergeGuid)
                    if (GuidClass.Instance.IsAnyGuidPanelActive())
                    return;

            selectedEleman = null;
            dragTargetEleman = null;

            lastTouchedPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);

            // Screen position is converted to world x,y for the 2D raycast.
            selectedTileClass = TrySelectByRayCast(new Vector2(Camera.main.ScreenToWorldPoint(lastTouchedPosition).x, Camera.main.ScreenToWorldPoint(lastTouchedPosition).y));

            if (selectedTileClass != null)
            {
                if(selectedTileClass.eleman != null)
                if(selectedTileClass.eleman.myBoxType == EnumCollection.boxType.openBox)
                {
                    ShowBoarderOnSameElemans(selectedTileClass.eleman.GetLevel());
                    selectedEleman = selectedTileClass.eleman;
                    selectedEleman.spriteRenderer.sortingOrder = 5;
                    selectedEleman.StopAllCoroutineOfThisClasss();
                    allowDrage = true;
                }
                else
                {
                    allowDrage = false;
                    selectedTileClass = null;
                    selectedEleman = null;
                }

                else
                {
                    allowDrage = false;
                    selectedTileClass = null;
                    selectedEleman = null;
                }

            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            MouseButtonUp();
        }

      

    }

    /// <summary>
    /// Ends a press: borders hide, dragging stops, and a held element drops back to sorting order 2
    /// before the outcome is chosen.
    /// </summary>
    void MouseButtonUp()
    {
        HideAllBoarders();

        allowDrage = false;

        if (selectedEleman != null)
        {
            selectedEleman.spriteRenderer.sortingOrder = 2;

            bool moveElemanToItsLocation = true;
            //! Select on EndDrag Or MouseUp
            TileClass dropTile = TrySelectByRayCast(new Vector2(selectedEleman.transform.position.x, selectedEleman.transform.position.y));

            if (dropTile != null)
            {
                if (selectedTileClass != dropTile)
                {
                    if (dropTile.eleman != null)
                    {

                        // A merge needs equal levels and both boxes open; for example, two level-5
                        // boxes become one level 6 box on the drop tile. Any mismatch swaps the
                        // two instead.
                        if (selectedEleman.GetLevel() == dropTile.eleman.GetLevel() && selectedEleman.GetBoxType() == EnumCollection.boxType.openBox && dropTile.eleman.GetBoxType() == EnumCollection.boxType.openBox)
                        {
                            if (selectedEleman.GetLevel() >= maxCarLevel)
                            {
                                moveElemanToItsLocation = false;
                                ReplaceTwoEleman(selectedTileClass, dropTile);
                            }
                            else
                            {
                                moveElemanToItsLocation = false;
                                DestroyOldElemansAndMakeNewOne(dropTile);
                            }
                        }
                        else
                        {
                            moveElemanToItsLocation = false;
                            ReplaceTwoEleman(selectedTileClass, dropTile);
                        }

                    }
                    else
                    {
                        moveElemanToItsLocation = false;
                        DropOnFreeTile(selectedTileClass, dropTile);
                    }
                }

            }

            // The element returns to its own tile when it is released over no tile or over the
            // tile it started on.
            if (moveElemanToItsLocation)
            {
                selectedEleman.BackToItsLocation(selectedEleman.myTileClass.tile);
            }

            dragTargetEleman = null;
            offsetToMouse = Vector3.zero;
        }

        selectedTileClass = null;

    }



    void ShowBoarderOnSameElemans(int level)
    {
        for (int i = 0; i < grid.Count; i++)
        {
            if (grid[i].eleman != null)
            {
                if (grid[i].eleman.GetLevel() == level && grid[i].eleman.myBoxType == EnumCollection.boxType.openBox)
                {
                    grid[i].SetBoarderActive();
                }
            }
         
        }
    }

    void HideAllBoarders()
    {
        for (int i = 0; i < grid.Count; i++)
        {
            grid[i].SetBoarderDeactive();
        }
    }

    /// <summary>
    /// Merges the selected element into the drop tile and raises the merge sound pitch for quick
    /// runs of merges.
    /// </summary>
    void DestroyOldElemansAndMakeNewOne(TileClass RealeaseTileClass)
    {
        // A pause longer than DelayBetweenElemanMakeCoin resets the value to 0.15. Quick merges
        // then play 0.15, 0.3, 0.45, and the fourth quick merge would reach 0.6 but is capped at
        // 0.5.
        if (Time.time > lastMergeTime + DelayBetweenElemanMakeCoin)
        {
            mergeSound = 0.15f;
        }

        lastMergeTime = Time.time;

        if (mergeSound > 0.5)
        {
            mergeSound = 0.5f;
        }

        AudioPlayer.Instance.PlayThisSoundEffect(2, mergeSound);

        ParticleEffectRunner.Instance.RunThisParticle(EnumCollection.ParticleType.starTrial, RealeaseTileClass.tile.position);

        LocalDB.SetElemanLevelOnThisTile(selectedTileClass.GetIndex(), EnumCollection.boxType.none, -1);
        LocalDB.SetElemanLevelOnThisTile(RealeaseTileClass.GetIndex(), EnumCollection.boxType.none, -1);

        // The position is read before the destroys; the new element spawns where the drop-tile
        // element was.
        Vector3 pos = RealeaseTileClass.eleman.transform.position;

        Destroy(selectedTileClass.eleman.gameObject);
        Destroy(RealeaseTileClass.eleman.gameObject);

        // The new level is read from selectedEleman, which stays readable here because Destroy
        // takes effect at the end of the frame.
        int newLevel = selectedEleman.GetLevel() + 1;

        LocalDB.AddPlayerMerge(newLevel);

        BoxSpawner.Instance.SpawnThisElemanDirect_InPos(RealeaseTileClass, newLevel, pos, false,EnumCollection.boxType.openBox);

        RealeaseTileClass = null;
        selectedEleman = null;
        dragTargetEleman = null;
        selectedTileClass = null;
        offsetToMouse = Vector3.zero;

        mergeSound += 0.15f;

    }

    /// <summary>
    /// Swaps two elements by destroying both and spawning each one's level and box type on the
    /// other tile, starting from the position where the other element was.
    /// </summary>
    void ReplaceTwoEleman(TileClass SelectedTileClass, TileClass RealeaseTileClass)
    {
        mergeCount = 0;
        

        AudioPlayer.Instance.PlayThisSoundEffect(0, 1f);

        print("ReplaceTwoEleman : " + Time.time);

        // All levels, types and positions are captured before the saved states are cleared and the
        // objects are destroyed.
        int Selectedindex = selectedTileClass.eleman.GetLevel();
        int RealeaseIndex = RealeaseTileClass.eleman.GetLevel();
        EnumCollection.boxType SelectedBoxType = selectedTileClass.eleman.GetBoxType();
        EnumCollection.boxType RealeaseBoxType = RealeaseTileClass.eleman.GetBoxType();

        Vector3 selectedElemanPos = selectedTileClass.eleman.transform.position;
        Vector3 realeaseElemanPos = RealeaseTileClass.eleman.transform.position;

        LocalDB.SetElemanLevelOnThisTile(selectedTileClass.GetIndex(), EnumCollection.boxType.none, -1);
        LocalDB.SetElemanLevelOnThisTile(RealeaseTileClass.GetIndex(), EnumCollection.boxType.none, -1);

        Destroy(selectedTileClass.eleman.gameObject);
        Destroy(RealeaseTileClass.eleman.gameObject);

        BoxSpawner.Instance.SpawnThisElemanDirect_InPos(SelectedTileClass, RealeaseIndex, realeaseElemanPos, true,RealeaseBoxType);
        BoxSpawner.Instance.SpawnThisElemanDirect_InPos(RealeaseTileClass, Selectedindex, selectedElemanPos, true,SelectedBoxType);

        RealeaseTileClass = null;
        selectedEleman = null;
        dragTargetEleman = null;
        selectedTileClass = null;
        offsetToMouse = Vector3.zero;
    }

    /// <summary>
    /// Moves the element to an empty tile by destroying it and respawning it there with the same
    /// level and box type.
    /// </summary>
    void DropOnFreeTile(TileClass SelectedTileClass, TileClass RealeaseTileClass)
    {
        AudioPlayer.Instance.PlayThisSoundEffect(0, 1f);
        mergeCount = 0;

        int Selectedindex = selectedTileClass.eleman.GetLevel();
        EnumCollection.boxType SelectedBoxType = selectedTileClass.eleman.GetBoxType();

        Vector3 selectedElemanPos = selectedTileClass.eleman.transform.position;
        Vector3 realeaseElemanPos = RealeaseTileClass.transform.position;
        // Keeps the element's own depth instead of the tile's, so it stays in front of the tile.
        realeaseElemanPos.z = selectedElemanPos.z;

        LocalDB.SetElemanLevelOnThisTile(selectedTileClass.GetIndex(), EnumCollection.boxType.none, -1);
        LocalDB.SetElemanLevelOnThisTile(RealeaseTileClass.GetIndex(), EnumCollection.boxType.none, -1);

        Destroy(selectedTileClass.eleman.gameObject);

        BoxSpawner.Instance.SpawnThisElemanDirect_InPos(RealeaseTileClass, Selectedindex, realeaseElemanPos, true,SelectedBoxType);

        RealeaseTileClass = null;
        selectedEleman = null;
        dragTargetEleman = null;
        selectedTileClass = null;
        offsetToMouse = Vector3.zero;
    }

    TileClass TrySelectByRayCast(Vector2 rayPos)
    {
        // Returns null while any panel is open, so presses and drops under a panel reach no tile.
        if (PanelNavigator.Instansce.IsAnyPanelActive()) { return null; }
        // A zero-direction 2D raycast hits a collider on raycastMask that overlaps the point.
        RaycastHit2D hit = Physics2D.Raycast(rayPos, Vector2.zero, MinimumBgTimeToShowMassage, raycastMask.value);
        if (hit)
        {
            return hit.collider.gameObject.GetComponent<TileClass>();
        }
        else return null;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!allowDrage) return;

        if (PanelNavigator.Instansce.IsAnyPanelActive()) return;

        dragTargetEleman = selectedEleman.transform;
        startPosition = dragTargetEleman.transform.position;
        // The depth is moved 0.1 toward the camera while dragging.
        startPosition.z -= 0.1f;

        zDistanceToCamera = Mathf.Abs(startPosition.z - Camera.main.transform.position.z);

        // The offset keeps the element's grab point under the pointer instead of snapping its
        // center to it.
        offsetToMouse = startPosition - Camera.main.ScreenToWorldPoint
                (new Vector3(Input.mousePosition.x, Input.mousePosition.y, zDistanceToCamera));
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!allowDrage) return;

        // A guide panel that opens during a drag ends the drag at once, as a release would.
        if (LocalDB.ReturnGuidIndex() > (int)EnumCollection.GuidIndex.MergeGuid && GuidClass.Instance != null && GuidClass.Instance.IsAnyGuidPanelActive())
        {
            MouseButtonUp();
            return;
        }

     

        dragTargetEleman.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zDistanceToCamera)) + offsetToMouse;

        lastTouchedPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Reset to 0 on each swap or move.
    /// </summary>
    int mergeCount;
    float mergeSound ;
    float lastMergeTime;
}
