/*
 * Spawns particle effects at a given position through a static instance set in Awake. The
 * explosion, box, merge and random box types each instantiate a new copy of their prefab. The
 * starTrial type instead reuses a pooled child under starTrialParent and sends it toward
 * StarTrialTarget at starTrialSpeed.
 */
using UnityEngine;

public class ParticleEffectRunner : MonoBehaviour
{
    public GameObject explosion;
    public GameObject BoxBroke;
    public GameObject Merge;
    public GameObject OpenRandomBox;
    public Transform starTrialParent;
    public Transform StarTrialTarget;
    public float starTrialSpeed;
    public static ParticleEffectRunner Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    public void RunThisParticle(EnumCollection.ParticleType particleType, Vector3 pos)
    {
        // Particle types not listed in this switch do nothing.
        switch (particleType)
        {
            case EnumCollection.ParticleType.explosion:
                Instantiate(explosion, pos, Quaternion.identity);
                break;
            case EnumCollection.ParticleType.boxBrocke:
                Instantiate(BoxBroke, pos, Quaternion.identity);
                break;
            case EnumCollection.ParticleType.carMerge:
                Instantiate(Merge, pos, Quaternion.identity);
                break;
            case EnumCollection.ParticleType.randomBox:
                Instantiate(OpenRandomBox, pos, Quaternion.identity);
                break;
            case EnumCollection.ParticleType.starTrial:
                ActiveStarTrialParticle(pos);
                break;
       
        }
    }

    private void ActiveStarTrialParticle(Vector3 pos)
    {
        // The first inactive child is used as a free slot; if every child is active, no trail is
        // started. The child must have a ReachTarget component.
        for (int i = 0; i < starTrialParent.childCount; i++)
        {
            var star = starTrialParent.GetChild(i);
            if (!star.gameObject.activeSelf)
            {
                star.GetComponent<ReachTarget>().SetInfo(pos,StarTrialTarget.position,starTrialSpeed);
                break;
            }
        }
    }
}
