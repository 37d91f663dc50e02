/*
 * On start, swaps itself for an instance of the prefab, loading it from Resources by path when
 * none is assigned, copying parent, position and rotation, then destroys itself.
 */
using UnityEngine;

public class PrefabSurrogate : MonoBehaviour
{
    public GameObject prefab;
    public string path;

    // Use this for initialization
    void Start()
    {
        if (prefab == null && path != string.Empty)
        {
            prefab = Resources.Load(path) as GameObject;
        }

        GameObject obj = Instantiate(prefab);
        obj.transform.parent = this.transform.parent;
        obj.transform.position = this.transform.position;
        obj.transform.rotation = this.transform.rotation;
        Destroy(this.gameObject);
    }
}
