using UnityEngine;
using NORROVIO_UI;

/// <summary>
/// UI_Canvasの使い方
/// </summary>
public class TI_UI_Canvas : MonoBehaviour
{
    /// <summary>
    /// Holds a reference only and has no behaviour.
    /// </summary>
    public UI_Canvas uiCanvas;
}
