/*
 * Each time the object is enabled, sets the alpha of every listed sprite renderer to 0 and keeps
 * its color, so they start fully transparent.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class EnableRenderer0 : MonoBehaviour
{
    public SpriteRenderer[] m_RendererArray = default;
    public void OnEnable()
    {
        for (int i = 0; i < m_RendererArray.Length; i++)
        {
            var color = m_RendererArray[i].color;
            color.a = 0;
            m_RendererArray[i].color = color;
        }
    }
}
