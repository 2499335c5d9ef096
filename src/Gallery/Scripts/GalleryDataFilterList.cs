/*
 * Filtered views over GalleryData: stand sprites and stages appear when their FlagID is None or is
 * set in the current save data. Damage voices are returned unfiltered.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using GalleryDB;

public class GalleryDataFilterList
{
	GalleryData GalleryData { get; }
	DataManager DataManager { get; }
	SaveData SaveData => DataManager.saveData;
	/// <summary>
	/// Where is lazy, so each enumeration reads the save flags as they are at that moment.
	/// </summary>
	public IEnumerable<StandSpriteData> StandSpriteDataList { get => GalleryData.m_StandSpriteDataArray.Where(spriteData => spriteData.m_FlagID == FlagID.None || SaveData.IsFlag(spriteData.m_FlagID)); }
	public IEnumerable<OneStage> StageDataList { get => GalleryData.m_StageArray.Where(oneStage => oneStage.m_FlagID == FlagID.None || SaveData.IsFlag(oneStage.m_FlagID)); }
	public IEnumerable<AudioClip> DamagedVoiceClipList { get => GalleryData.m_DamagedVoiceClipArray; }
	public GalleryDataFilterList(GalleryData galleryData, DataManager dataManager)
	{
		GalleryData = galleryData;
		DataManager = dataManager;
	}
}
