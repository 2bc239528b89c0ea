/*
 * Each frame, copies the main texture of one of the two level previews on the MeshControl tagged
 * "1" into this sprite material's _Reflection slot, chosen by RT.
 */
using UnityEngine;

public class reflectionManager : MonoBehaviour
{
    [SerializeField] private bool RT;
    private MeshControl mc;
    private Material mat;
    void Start()
    {
        mc = GameObject.FindGameObjectWithTag("1").GetComponent<MeshControl>();
        mat =  GetComponent<SpriteRenderer>().material;
    }

    void Update()
    {
        if(RT)
            mat.SetTexture("_Reflection", mc.levelPreview1.material.GetTexture("_MainTex"));
        else
            mat.SetTexture("_Reflection", mc.levelPreview2.material.GetTexture("_MainTex"));
    }
}
