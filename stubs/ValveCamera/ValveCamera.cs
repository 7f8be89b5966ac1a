// Stand-in for the Lab Renderer's ValveCamera component (the renderer is not here): it keeps the
// quality settings that the game gives it.
using UnityEngine;

public class ValveCamera : MonoBehaviour
{
    public bool m_adaptiveQualityEnabled;
    public int m_maxRenderTargetScale;
    public int m_MSAALevel;
}
