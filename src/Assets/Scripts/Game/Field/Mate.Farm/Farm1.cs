/*
 * When managers finish setup, fetches DataManager through Finder and sets the save flag
 * MentionFarmEnd.
 */
using UnityEngine;

/// <summary>
/// 農園の汚染を取り除いた
/// </summary>
public class Farm1 : MonoBehaviour, ISequenceObserver
{
    public void NotifyManagerSetupEnded()
    {
        DataManager dataManager = Finder.GetManager<DataManager>();
        dataManager.saveData.SetFlag(FlagID.MentionFarmEnd, true);
    }
}
