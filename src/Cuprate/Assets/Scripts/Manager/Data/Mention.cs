/*
 * Turns save-data flags into observable booleans that tell the UI which menu notices to show. The
 * constructor subscribes to SaveData.m_SubjectFlagID and evaluates once. Every flag change then
 * reruns all seven Update methods in CheckFlagChanged and writes the results into ReactiveProperty
 * fields that outside code can only observe. Some values are derived from others, so the order of
 * the assignments in CheckFlagChanged matters.
 */
using System;
using UniRx;
using UnityEngine;

namespace Manager.Data
{
    /// <summary>
    /// N限定のデータ
    /// </summary>
    public class Mention
    {
        private SaveData SaveData { get; }

        /// <summary>
        /// Exposed as IObservable so subscribers cannot set the value; ReactiveProperty also sends
        /// the current value to each new subscriber.
        /// </summary>
        public IObservable<bool> OnCheckMapSelect
        {
            get { return m_CheckMapSelect; }
        }

        public IObservable<bool> OnFarmAppeared
        {
            get { return m_FarmAppeared; }
        }

        public IObservable<bool> OnLaboratoryAppeared
        {
            get { return m_LaboratoryAppeared; }
        }

        public IObservable<bool> OnCheckGallery
        {
            get { return m_CheckGallery; }
        }

        public IObservable<bool> OnCheckEquipMenu
        {
            get { return m_CheckEquipMenu; }
        }

        public IObservable<bool> OnInfinityArrowAppeared
        {
            get { return m_InfinityArrowAppeared; }
        }

        public IObservable<bool> OnNewCostumeAvailable
        {
            get { return m_NewCostumeAvailable; }
        }

        private readonly ReactiveProperty<bool> m_CheckMapSelect = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> m_FarmAppeared = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> m_LaboratoryAppeared = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> m_CheckGallery = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> m_CheckEquipMenu = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> m_InfinityArrowAppeared = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> m_NewCostumeAvailable = new ReactiveProperty<bool>();

        /// <summary>
        /// Reads the Farm, Laboratory and Gallery properties, so it must run after those three have
        /// been recomputed.
        /// </summary>
        private bool UpdateCheckMapSelect()
        {
            if (m_FarmAppeared.Value) return true;
            if (m_LaboratoryAppeared.Value) return true;
            if (m_CheckGallery.Value) return true;
            return false;
        }

        /// <summary>
        /// True only while ClearFinalBoss is set and MentionFarmEnd is not. The laboratory, costume
        /// and infinity arrow checks follow the same pattern with their own prerequisite and end
        /// flags.
        /// </summary>
        private bool UpdateFarmAppeared()
        {
            if (!SaveData.IsFlag(FlagID.ClearFinalBoss)) return false;
            if (SaveData.IsFlag(FlagID.MentionFarmEnd)) return false;
            return true;
        }

        private bool UpdateLaboratoryAppeared()
        {
            if (!SaveData.IsFlag(FlagID.ClearFarm)) return false;
            if (SaveData.IsFlag(FlagID.MentionLaboratoryEnd)) return false;
            return true;
        }

        private bool UpdateCheckGallery()
        {
            if (SaveData.IsFlag(FlagID.MentionGallery)) return true;
            return false;
        }

        private bool UpdateNewCostumeAvailable()
        {
            if (!SaveData.IsFlag(FlagID.ClearFinalBoss)) return false;
            if (SaveData.IsFlag(FlagID.MentionEnd_Cos1)) return false;
            return true;
        }

        private bool UpdateInfinityArrowIsAppeared()
        {
            if (!SaveData.IsFlag(FlagID.ClearFinalBoss)) return false;
            if (SaveData.IsFlag(FlagID.MentionEnd_InfinityArrow)) return false;
            return true;
        }

        /// <summary>
        /// Equals m_InfinityArrowAppeared.Value, so it must run after that property has been
        /// updated.
        /// </summary>
        private bool UpdateCheckEquipMenu()
        {
            bool isNew = false;

            if ( m_InfinityArrowAppeared.Value )
            {
                isNew = true;
            }

            return isNew;
        }

        public Mention(SaveData saveData)
        {
            SaveData = saveData;
            SaveData.m_SubjectFlagID.Subscribe(OnCheckFlagChanged);
            // Initial evaluation, so the properties hold correct values before the first flag
            // change arrives.
            CheckFlagChanged();
        }

        private void OnCheckFlagChanged(FlagID flagID)
        {
            CheckFlagChanged();
        }

        /// <summary>
        /// Example: once ClearFinalBoss is set and MentionFarmEnd, MentionEnd_Cos1 and
        /// MentionEnd_InfinityArrow are all unset, farm, map select, new costume, infinity arrow
        /// and equip menu all become true. Computing map select or equip menu before the values
        /// they read would use the previous results.
        /// </summary>
        private void CheckFlagChanged()
        {
            m_FarmAppeared.Value = UpdateFarmAppeared();
            m_LaboratoryAppeared.Value = UpdateLaboratoryAppeared();
            m_CheckGallery.Value = UpdateCheckGallery();
            m_CheckMapSelect.Value = UpdateCheckMapSelect();
            m_NewCostumeAvailable.Value = UpdateNewCostumeAvailable();
            m_InfinityArrowAppeared.Value = UpdateInfinityArrowIsAppeared();
            m_CheckEquipMenu.Value = UpdateCheckEquipMenu();
        }
    }
}
