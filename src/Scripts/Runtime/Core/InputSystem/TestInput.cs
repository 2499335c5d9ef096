/*
 * Input source driven by code instead of devices. SetValue stores one bool per InputValue.
 * GetKeyCode and GetOnAxisValue map a KeyCode or AxisType back to a slot by searching the saved
 * input bindings in DataManager. StartTestInput waits on DataManager's scene-setup routine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace InputSystem
{
    public class TestInput : IInput
    {
        private readonly bool[] m_InputArray;

        public TestInput()
        {
            // One slot per enum member; SetValue indexes by the enum's integer value, so values
            // must run from 0 to Length-1.
            m_InputArray = new bool[Enum.GetValues(typeof(InputValue)).Length];
        }

        public IEnumerator StartTestInput()
        {
            // With no DataManager, `?.` yields null, which makes the coroutine wait a single
            // frame.
            yield return Finder.GetManager<DataManager>()?.GetEndNewSceneSetup();
        }

        public void SetValue(InputValue input, bool value)
        {
            m_InputArray[(int)input] = value;
        }

        public bool GetKeyCode(KeyCode code)
        {
            DataManager dataManager = Finder.GetManager<DataManager>();
            // The position of a binding entry in inputDatasArray is used as the index into
            // m_InputArray, so the two orders must line up.
            for(int index = 0; index < dataManager.saveData.inputDatasArray.Length; index++)
            {
                foreach(var input in dataManager.saveData.inputDatasArray[index].m_OneInputArray)
                {
                    if(input.m_InputType == InputType.Key)
                    {
                        if(input.m_KeyCode == code)
                        {
                            // The first entry holding a matching key wins; when no entry holds the
                            // key, the result is false.
                            return m_InputArray[index];
                        }
                    }
                }
            }
            return false;
        }

        public bool GetOnAxisValue(AxisType type)
        {
            DataManager dataManager = Finder.GetManager<DataManager>();
            for (int index = 0; index < dataManager.saveData.inputDatasArray.Length; index++)
            {
                foreach (var input in dataManager.saveData.inputDatasArray[index].m_OneInputArray)
                {
                    if (input.m_InputType == InputType.Axis)
                    {
                        if (input.m_AxisType == type)
                        {
                            return m_InputArray[index];
                        }
                    }
                }
            }
            return false;
        }
    }
}
