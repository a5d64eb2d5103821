/*
 * Component base that receives NEWSCRIPT messages from BasePage.SendMsg; by default HandleMsg
 * ignores them.
 */
using UnityEngine;

public class UICoreScript : MonoBehaviour
{
    public virtual void HandleMsg(UICoreMsg msg)
    {

    }
}
