/*
 * Shows a render texture on this object's material. For a live shadow it is reassigned every
 * frame. For a static shadow it is assigned once, and the shadow camera is switched off after half
 * a second.
 */
using UnityEngine;

public class FakeShadow : MonoBehaviour
{

    public RenderTexture m_CamRenderTexture;
    public GameObject m_ShadowCamera;
    public bool m_StaticShadow;

    void Awake()
    {
        GetComponent<Renderer>().material.mainTexture = m_CamRenderTexture;
        if (m_StaticShadow)
        {
            // The delay lets the shadow camera render before UpdateTexture disables it.
            Invoke("UpdateTexture", 0.5f);
        }
    }

    void UpdateTexture()
    {
        GetComponent<Renderer>().material.mainTexture = m_CamRenderTexture;
        m_ShadowCamera.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_StaticShadow)
            GetComponent<Renderer>().material.mainTexture = m_CamRenderTexture;
    }
}
