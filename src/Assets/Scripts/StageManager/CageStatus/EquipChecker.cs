/*
 * At setup, applies m_AdditiveStatus to the player only if the stage flag m_TargetFlag is set. By
 * default this is LOST_WEAPON, which Cage1 sets and Cage4NoPassage clears.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class EquipChecker :  MonoBehaviour, ISequenceObserver
{
    [LabelText("このフラグがあると発生")]
    public HashConst.StageBoolConst.ID m_TargetFlag = HashConst.StageBoolConst.ID.LOST_WEAPON;
    [LabelText("状態異常")]
    public AdditiveStatus m_AdditiveStatus = default;

    public void NotifyManagerSetupEnded()
    {
        if(Finder.GetManager<DataManager>().StageHash.GetBool(m_TargetFlag))
        {
            Finder.GetManager<PlayerManager>().playerControler.SetAdditiveStatus(m_AdditiveStatus);
        }
    }
}
