/*
 * Periodically spawns one of the prefabs at its matching clone point, cycling through them in
 * order. The next spawn time is either a random delay between cloneTolerance.x and
 * cloneTolerance.y or a fixed cloneTolerance.x. Update checks that time against Time.time every
 * frame.
 */
using UnityEngine;

public class RandomBatWitchCloner : MonoBehaviour
{
    public Transform[] clonePoints;
    public GameObject[] prefabs;
    public bool haveSound;
    public bool useRandomTime;
    public Vector2 cloneTolerance;

    private float nextClone;
    private int cloneIndex;

    // Start is called before the first frame update
    void Start()
    {
        if (useRandomTime)
        {
            nextClone = Time.time + Random.Range(cloneTolerance.x, cloneTolerance.y);
        }
        else
        {
            nextClone = Time.time + cloneTolerance.x;
        }


    }

    // Update is called once per frame
    void Update()
    {
        if (nextClone < Time.time)
        {
            // clone bat/witch 
            if (useRandomTime)
            {
                nextClone = Time.time + Random.Range(cloneTolerance.x, cloneTolerance.y);
            }
            else
            {
                nextClone = Time.time + cloneTolerance.x;
            }

            // The index advances before spawning, so with several prefabs the first clone uses
            // prefabs[1] and the index later wraps to 0. clonePoints is indexed the same way, so
            // it needs at least as many entries as prefabs.
            cloneIndex++;

            if (cloneIndex >= prefabs.Length)
            {
                cloneIndex = 0;
            }

            GameObject tempClone = Instantiate(prefabs[cloneIndex], clonePoints[cloneIndex].position, prefabs[cloneIndex].transform.rotation);

            if (haveSound)
            {
                // When sound effects are off (SoundFX 0), the spawned copy's AudioSource is
                // disabled; with haveSound set, each prefab must carry an AudioSource.
                if (LocalDB.SoundFX == 0)
                {
                    tempClone.GetComponent<AudioSource>().enabled = false;
                }
            }

        }
    }
}
