/*
 * Root loader MonoBehaviour with an overridable UnInit hook, plus an empty upload subclass.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Loader
{
    public class LoaderBase : MonoBehaviour
    {
        public virtual void UnInit()
        {
        }
    }
    public class UploadBase : LoaderBase
    {  

    }
}
