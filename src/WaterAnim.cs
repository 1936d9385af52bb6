using UnityEngine;

public class WaterAnim : MonoBehaviour
{
    public MeshRenderer mr;
    public Texture normalMap;
    void Start()
    {
        mr = GetComponent<MeshRenderer>();
    }

    void Update()
    {	
       // Reading .material gives this renderer its own material copy, so only this object's normal
       // map scrolls.
       Vector2 offset = mr.material.GetTextureOffset ("_BumpMap");
        // The step is fixed per frame, not scaled by time, so scroll speed follows frame rate.
        offset += new Vector2 (.0002f, -.0002f);
        mr.material.SetTextureOffset ("_BumpMap", offset);
    }
}
