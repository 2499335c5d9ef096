/*
 * Minimal scene behaviour that always reports the Title scene type.
 */
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class UI_Scene : SceneBehaviour
{
    public override SceneType GetSceneType()
    {
        return SceneType.Title;
    }
}
