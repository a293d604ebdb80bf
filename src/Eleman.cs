/*
 * One piece on the board: a closed box (normal_N, award, shopping) or an open car (openBox) of
 * elementLevel, tied to its tile through myTileClass. A tap on a closed box opens it into its car
 * and saves the tile. An open car shows the coins it earns every DelayBetweenElemanMakeCoin
 * seconds until StopAllCoroutineOfThisClasss (while it is dragged); BackToItsLocation moves it
 * back onto a tile and starts the coins again.
 */
using System.Collections;
using UnityEngine;

public class Eleman : ParentMono
{
    public int elementLevel;
    public EnumCollection.boxType myBoxType;
    public TileClass myTileClass;

    public SpriteRenderer spriteRenderer;
    public TextMesh coinText;

    const float moveSpeed = 20f;

    public void SetInfo(TileClass tile, int level, EnumCollection.boxType box)
    {
        myTileClass = tile;
        tile.eleman = this;
        elementLevel = level;
        myBoxType = box;

        coinText.gameObject.SetActive(false);
        spriteRenderer.sortingOrder = elemanNormal_SortLayerId;
        SetSprite();
    }

    void SetSprite()
    {
        if (myBoxType == EnumCollection.boxType.openBox)
        {
            spriteRenderer.sprite = GameContent.Instance.ReturnCarSprite(elementLevel);
        }
        else
        {
            spriteRenderer.sprite = BoxSpawner.Instance.ReturnBoxSprite(myBoxType);
        }
    }

    public int GetLevel()
    {
        return elementLevel;
    }

    public EnumCollection.boxType GetBoxType()
    {
        return myBoxType;
    }

    private void OnMouseDown()
    {
        if (myBoxType == EnumCollection.boxType.openBox || myBoxType == EnumCollection.boxType.none) return;

        if (PanelNavigator.Instansce.IsAnyPanelActive()) return;

        OpenBox();
    }

    void OpenBox()
    {
        EnumCollection.boxType closedBox = myBoxType;

        // normal boxes hold the current base level; shopping, award and random boxes the level they were given
        if (closedBox != EnumCollection.boxType.shopping && closedBox != EnumCollection.boxType.award)
        {
            elementLevel = ReturnLevelOfNormalBox();
        }

        myBoxType = EnumCollection.boxType.openBox;
        SetSprite();

        LocalDB.SetElemanLevelOnThisTile(myTileClass.GetIndex(), myBoxType, elementLevel);

        if (closedBox == EnumCollection.boxType.award)
        {
            ParticleEffectRunner.Instance.RunThisParticle(EnumCollection.ParticleType.randomBox, transform.position);
            LocalDB.AddToOpenAwardBox();
        }
        else
        {
            ParticleEffectRunner.Instance.RunThisParticle(EnumCollection.ParticleType.boxBrocke, transform.position);
            LocalDB.AddToTapOpenedBox();
        }

        StartCoroutine(MakeCoin());
    }

    public void StartMakeCoin()
    {
        if (myBoxType == EnumCollection.boxType.openBox)
        {
            StartCoroutine(MakeCoin());
        }
    }

    IEnumerator MakeCoin()
    {
        while (true)
        {
            yield return new WaitForSeconds(DelayBetweenElemanMakeCoin);

            double coin = LocalDB.ReturnElemanvalue(elementLevel);
            if (LocalDB.DoubleProductionRemainTime() > 0)
            {
                coin *= 2;
            }

            coinText.text = "+" + DoubleToSimple(coin);
            coinText.gameObject.SetActive(true);
            yield return halfSecoundWait;
            coinText.gameObject.SetActive(false);
        }
    }

    public void StopAllCoroutineOfThisClasss()
    {
        StopAllCoroutines();
        coinText.gameObject.SetActive(false);
    }

    public void BackToItsLocation(Transform target)
    {
        StopAllCoroutineOfThisClasss();

        Vector3 pos = target.position;
        pos.z -= 0.1f;
        StartCoroutine(MoveToLocation(pos));
    }

    IEnumerator MoveToLocation(Vector3 target)
    {
        spriteRenderer.sortingOrder = elemanDrop_SortLayerId;

        while (Vector3.Distance(transform.position, target) > 0.01f)
        {
            transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.deltaTime);
            yield return null;
        }
        transform.position = target;

        spriteRenderer.sortingOrder = elemanNormal_SortLayerId;
        StartMakeCoin();
    }
}
