using UnityEngine;
using UnityEngine.UI;

public class InvertedMaskImage : Image
{
    public override Material materialForRendering
    {
        get
        {
            // get the correct material for masking
            Material material = base.materialForRendering;
            // do the invert trick, that allows to cut the picture out of another image
            material.SetInt("_StencilComp", 6); //notEqual
            return material;
        }
    }
}
