/*
 * Adds a MeshCollider to each qualifying mesh under this object or under a named child, and runs
 * in edit mode as well as play mode. Setting isAdd makes the next Update run AddMesh on this
 * object itself, then clears the flag. AddMesh gathers every MeshFilter in the chosen subtree,
 * including inactive ones, and skips any that fail the filter below. mCachedMesh is only cleared,
 * in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;



[ExecuteInEditMode]
public class CombineMeshComp : MonoBehaviour
{
    public bool isAdd;
    public Dictionary<string, Mesh> mCachedMesh = new Dictionary<string, Mesh>();

    public void Start()
    {
    }

    public void OnDestroy()
    {
        mCachedMesh.Clear();
    }

    public void Update()
    {
        if(isAdd)
        {
            AddMesh(gameObject.name, true);
            // Clearing the flag makes the trigger fire once for each time it is set.
            isAdd = false;
        }
    }

    public void AddMesh(string name, bool isSelf=false)
    {
        Transform transform_ = null;
        if (!isSelf)
        {
            // Find looks up a name or path under this transform; a miss logs an error and adds
            // nothing.
            transform_ = this.transform.Find(name);
            if(transform_ == null)
            {
                Debug.LogError("Cann't Find Object:" + name);
                return;
            }
        }
        else
        {
            transform_ = this.transform;
        }

        MeshFilter[] meshFilters = transform_.GetComponentsInChildren<MeshFilter>(true);
        for (int i = 0; i < meshFilters.Length; ++i)
        {
            MeshFilter filter = meshFilters[i];
            MeshRenderer render = meshFilters[i].GetComponent<MeshRenderer>();

            // Skipped: filters with no renderer, nested CombineMeshComp objects, the listed
            // shader, material and object names, meshless filters, and objects that already have a
            // collider, so calling again adds no duplicate colliders.
            if (render == null ||
                meshFilters[i].GetComponent<CombineMeshComp>() != null || 
                render.sharedMaterial.shader.name.Equals("Custom/SimpleAlpha") 
                || render.sharedMaterial.name.ToLower().StartsWith("shadow")
                || render.sharedMaterial.name.StartsWith("MW_shadowmap")
                || render.name.Equals("VLand")  || filter.sharedMesh==null || meshFilters[i].gameObject.GetComponent<MeshCollider>())
            {
                continue;
            }

            meshFilters[i].gameObject.AddComponent<MeshCollider>();
        }
    }

    public void SwitchMesh(string name)
    {
    }
}
