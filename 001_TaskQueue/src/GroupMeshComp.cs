/*
 * Unity component whose virtual GetGroupIdx reports group 0 unless overridden.
 */
using UnityEngine;

public class GroupMeshComp : MonoBehaviour
{
    public virtual int GetGroupIdx()
    {
        return 0;
    }
}
