/*
 * Puts pieces on the board from the piece prefab (elemanPrefab: Eleman + SpriteRenderer +
 * BoxCollider2D) and saves each new piece's tile in LocalDB. Spawn_normal_Box drops a closed box
 * of the current base level, or now and then a random box (an award box holding a better car);
 * SpawnThisElemanDirect_InPos makes a piece of a given level and box type. Also holds the
 * closed-box sprites.
 */
using UnityEngine;

public class BoxSpawner : ParentMono
{
    public GameObject elemanPrefab;

    public Sprite[] normalBoxSprites; // index N for normal_N
    public Sprite awardBoxSprite;
    public Sprite shoppingBoxSprite;

    public static BoxSpawner Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void Spawn_normal_Box(TileClass tile, bool randomBoxAllowed)
    {
        Vector3 pos = tile.transform.position;
        pos.z -= 0.1f;

        if (randomBoxAllowed && IsRandomBoxActive())
        {
            Vector2 range = GetRandomBoxRange();
            int roll = Random.Range(0, 100);
            if (roll >= range.x && roll < range.y)
            {
                SpawnThisElemanDirect_InPos(tile, ReturnRandomBoxLevel(ReturnLevelOfNormalBox()), pos, false, EnumCollection.boxType.award);
                return;
            }
        }

        SpawnThisElemanDirect_InPos(tile, ReturnLevelOfNormalBox(), pos, false, ReturnCurrentNormalBox());
    }

    bool IsRandomBoxActive()
    {
        return int.Parse(LocalDB.playerLevel) >= activeRandom_Award_Box_minimumPlayerLevel
            && LocalDB.MaxDiscoveredElemanLevel() >= activeRandom_Award_Box_MinimumDiscoverdEleman;
    }

    public void SpawnThisElemanDirect_InPos(TileClass tile, int level, Vector3 pos, bool moveToTile, EnumCollection.boxType box)
    {
        GameObject g = Instantiate(elemanPrefab, pos, Quaternion.identity);
        g.SetActive(true);

        Eleman eleman = g.GetComponent<Eleman>();
        eleman.SetInfo(tile, level, box);

        LocalDB.SetElemanLevelOnThisTile(tile.GetIndex(), box, level);

        if (moveToTile)
        {
            eleman.BackToItsLocation(tile.tile);
        }
        else
        {
            eleman.StartMakeCoin();
        }
    }

    public Sprite ReturnBoxSprite(EnumCollection.boxType box)
    {
        switch (box)
        {
            case EnumCollection.boxType.normal_0:
                return normalBoxSprites[0];
            case EnumCollection.boxType.normal_1:
                return normalBoxSprites[1];
            case EnumCollection.boxType.normal_2:
                return normalBoxSprites[2];
            case EnumCollection.boxType.normal_3:
                return normalBoxSprites[3];
            case EnumCollection.boxType.normal_4:
                return normalBoxSprites[4];
            case EnumCollection.boxType.award:
                return awardBoxSprite;
            case EnumCollection.boxType.shopping:
                return shoppingBoxSprite;
            default:
                return null;
        }
    }
}
