/*
 * Keeps a table of named behaviour-tree parameters, mapping each label to a BT_Object whose obj
 * holds a resolved value: a scene object, float, float array, int, bool or reference. Setup copies
 * the parameter arrays and an optional Cognate of overrides. CreateDict then walks
 * GetBT_ParamArray and builds one BT_Object per BT_Param according to its TypeBase. Readers go
 * through the virtual _ContainsKey, _GetBtObject and _SetBtObject, so subclasses can add further
 * tables. Paths written as "tag:min:max" hold a random range that is re-rolled on demand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// Stage_ParamsControler & BT_ParamsControlerの基底クラス
    /// </summary>
    /// 
    public class ParamsControler_Base
    {
        #region プロパティ
        /// <summary>
        /// Null until CreateDict runs. GetObject returns default while it is null; the other
        /// readers go through _ContainsKey, which dereferences it.
        /// </summary>
        public Dictionary<string, BT_Object> dictBtParam;
        /// <summary>
        /// Its paramArray elements replace source params with the same guid during
        /// GetBT_ParamArray.
        /// </summary>
        public Cognate cognate { get; private set; }
        /// <summary>
        /// Filled with copies by Setup. GetBT_ParamArray later swaps each entry for the array
        /// DataManager.GetSameArray returns for it.
        /// </summary>
        public BT_ParamArray[] bt_paramArrayArray;
        public GameObject baseObject;
        #endregion

        #region BehaviourTreeManagerから参照されているメソッド
        /// <summary>
        /// Dictionary作成後、子要素のビヘイビアツリーで参照されるメソッド
        /// </summary>
        /// <param name="label"></param>
        /// <param name="path"></param>
        public void UpdateFloat(string label, string path)
        {
            if (!_ContainsKey(label)) {
                return;
            }
            // The path is rewritten on the shared BT_Param, so the change stays on the param, and
            // the entry is then rebuilt from it. For example, path "rand:0:2" makes the entry a
            // random range that is rolled once now.
            var btObject = _GetBtObject(label).param;
            btObject.path = path;
            _SetBtObject(label, _GetBaseTypeFloat(btObject));
        }

        public void UpdateFloatArray(string label, string path)
        {
            if (!_ContainsKey(label)) {
                return;
            }
            // The entry is rebuilt from the new path; for example, "1/2|3" stores {1, 2, 3}.
            var btObject = _GetBtObject(label).param;
            btObject.path = path;
            _SetBtObject(label, _GetBaseTypeFloatArray(btObject));
        }

        public void UpdateGameObject(string label, GameObject targetObject)
        {
            if(!_ContainsKey(label)) {
                return;
            }
            // A new BT_Object replaces the entry with the same param but with obj set to the given
            // object. Any arg1 or arg2 on the old entry is dropped.
            var param = _GetBtObject(label).param;
            BT_Object tmpObject = new BT_Object()
            {
                param = param,
                obj = targetObject,
            };
            _SetBtObject(label, tmpObject);
        }

        public void UpdateInteger(string label, string path)
        {
            if (!_ContainsKey(label)) {
                return;
            }
            // The entry is rebuilt as an int from the new path, in the same way as UpdateFloat.
            var btObject = _GetBtObject(label).param;
            btObject.path = path;
            _SetBtObject(label, _GetBaseTypeInteger(btObject));
        }

        public void UpdateFloat(string label)
        {
            if (!_ContainsKey(label)) {
                return;
            }
            // Without a new path this only re-rolls a random range already stored in the entry. A
            // plain number stays as it is, because _UpdateFloat needs arg1 and arg2.
            _UpdateFloat(_GetBtObject(label));
        }

        public void UpdateInteger(string label)
        {
            if (!_ContainsKey(label)) {
                return;
            }
            _UpdateInteger(_GetBtObject(label));
        }

        public void UpdateBool(string label, string path)
        {
            if (!_ContainsKey(label)) {
                return;
            }
            var btObject = _GetBtObject(label);
            // Only Bool entries change. The entry is edited in place rather than replaced, and any
            // text other than exactly "true" gives false, so "True" is false.
            if (btObject.param.typeBase != TypeBase.Bool) {
                return;
            }
            btObject.obj = (path == "true");
        }

        public GameObject GetGameObject(string label)
        {
            // A null or empty label throws from _ContainsKey before it can reach this warning.
            if (!_ContainsKey(label)) {
                Debug.LogWarning(label + " is not found");
                return null;
            }
            var obj = _GetBtObject(label).obj;

            // Component is tested first, so a stored component yields its GameObject. Other obj
            // values, such as floats, give null.
            if (obj is Component) {
                return (obj as Component).gameObject;
            } else if (obj is GameObject) {
                return obj as GameObject;
            }

            return null;
        }

        public T GetObject<T>(string label)
        {
            // Unlike the other readers, an empty label or a dictionary that is not built yet
            // returns default instead of throwing.
            if (string.IsNullOrEmpty(label) || dictBtParam == null) {
                return default(T);
            }
            // A label that is not a key is read as a literal. GetObject<float>("1.5") gives 1.5
            // and GetObject<int>("3") gives 3 when parsing succeeds, and GetObject<string> returns
            // the label text. Other types and failed parses warn and return default.
            if (!_ContainsKey(label)) {
                var type = typeof(T);
                if (type == typeof(float)) {
                    float retVal = 0f;
                    if (CommonUtillity.FloatTryParse(label, out retVal)) {
                        return (T)(object)retVal;
                    }
                } else if (type == typeof(int)) {
                    int retVal = 0;
                    if (int.TryParse(label, out retVal)) {
                        return (T)(object)retVal;
                    }
                } else if (type == typeof(string)) {
                    return (T)(object)label;
                }
                Debug.LogWarning(label + " is not found");
                return default(T);
            }
            // obj is read before the re-roll below. A random float or int therefore returns the
            // value from the previous roll, and the fresh roll is what the next call sees.
            var obj = _GetBtObject(label).obj;
            if(obj is T) {
                if(typeof(T) == typeof(float)) {
                    UpdateFloat(label);
                }else if(typeof(T) == typeof(int)) {
                    UpdateInteger(label);
                }

                return (T)obj;
            }else if(obj is Transform) {
                return (obj as Transform).gameObject.GetComponent<T>();
            }else if(obj is GameObject) {
                return (obj as GameObject).GetComponent<T>();
            }
            return (default(T));
        }
        #endregion

        public IEnumerable<BT_Param> GetBT_ParamArray()
        {
            // This is an iterator, so nothing below runs until the result is enumerated, and the
            // swaps into bt_paramArrayArray happen as enumeration proceeds.
            if (bt_paramArrayArray == null) {
                yield break;
            }

            var dataManager = Finder.GetManager<DataManager>();
            for (int i = 0; i < bt_paramArrayArray.Length; ++i) {
                var target = bt_paramArrayArray[i];
                var targetArray = dataManager.GetSameArray(target);
                // The params yielded and tagged are those of the array GetSameArray returned, not
                // the copies made by Setup.
                bt_paramArrayArray[i] = targetArray;
                foreach (var param in targetArray.array) {
                    var targetParam = param;
                    if (cognate != null) {
                        // A cognate element with the same guid is yielded in place of the source
                        // param. Its own label and typeBase are overwritten with the source's, so
                        // it lands under the same key with the same kind. If several elements
                        // match, the last one wins.
                        foreach (var element in cognate.paramArray) {
                            if (element.guid == param.guid) {
                                targetParam = element;
                                targetParam.label = param.label;
                                targetParam.typeBase = param.typeBase;
                            }
                        }
                    }
                    // refsParamArray is set on the source param even when a cognate element is
                    // yielded in its place.
                    param.refsParamArray = targetArray;
                    yield return targetParam;
                }
            }
        }

        /// <summary>
        /// 呼び出し元からの初期化
        /// </summary>
        /// <param name="inBt_paramArrayArray"></param>
        /// <param name="inCognate"></param>
        public void Setup(BT_ParamArray[] inBt_paramArrayArray, Cognate inCognate = null)
        {
            // A null array leaves the previous arrays and cognate untouched. The cognate is only
            // stored together with a non-null array, and a null cognate does not clear an earlier
            // one. Setup must come before CreateDict, or the dictionary is built empty.
            if (inBt_paramArrayArray != null) {
                bt_paramArrayArray = new BT_ParamArray[inBt_paramArrayArray.Length];
                for (int i = 0; i < bt_paramArrayArray.Length; ++i) {
                    bt_paramArrayArray[i] = inBt_paramArrayArray[i].Copy();
                }
                if (inCognate != null) {
                    cognate = inCognate;
                }
            }
        }

        /// <summary>
        /// Must be set before CreateDict for ThisObject params and for Player params that have a
        /// path.
        /// </summary>
        protected Node nodeParent;

        public void CreateDict()
        {
            // Each call starts a new dictionary, so entries are recreated from the params' current
            // paths, and objects set through UpdateGameObject are dropped.
            dictBtParam = new Dictionary<string, BT_Object>();
            foreach (var param in GetBT_ParamArray()) {
                BT_Object newBtObject = null;
                newBtObject = _CreateBtObject(param);
                param.refBtObject = newBtObject;
                // On a duplicate label the first entry stays. The later param still gets its own
                // refBtObject but cannot be reached by label.
                if (dictBtParam.ContainsKey(param.label)) {
                    Debug.LogWarning(param.label + ": は重複登録されています!");
                    continue;
                }
                dictBtParam.Add(param.label, newBtObject);
            }
        }

        /// <summary>
        /// BT_Paramから BT_Objectを作成する
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private BT_Object _CreateBtObject(BT_Param param)
        {
            BT_Object newBtObject = null;
            switch (param.typeBase) {
                case TypeBase.Object:
                    newBtObject = _GetBaseTypeObject(param);
                    break;
                case TypeBase.Float:
                    newBtObject = _GetBaseTypeFloat(param);
                    break;
                case TypeBase.FloatArray:
                    newBtObject = _GetBaseTypeFloatArray(param);
                    break;
                case TypeBase.Reference:
                    newBtObject = _GetBaseTypeReference(param);
                    break;
                case TypeBase.Bool:
                    newBtObject = _GetBaseTypeBool(param);
                    break;
                case TypeBase.Integer:
                    newBtObject = _GetBaseTypeInteger(param);
                    break;
            }
            // newBtObject.param is the passed param, so this also sets param.refBtObject.
            newBtObject.param.refBtObject = newBtObject;

            return newBtObject;
        }

        /// <summary>
        /// TypeBaseがObjectだった場合の処理
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private BT_Object _GetBaseTypeObject(BT_Param param)
        {
            var newBtObject = new BT_Object();
            newBtObject.param = param;
            // TypeGet picks where obj comes from. Values not listed here leave obj null, as None
            // does.
            switch (param.typeGet) {
                case TypeGet.None:
                    newBtObject.obj = null;
                    break;
                case TypeGet.ThisObject:
                    if (string.IsNullOrEmpty(param.path)) {
                        // An empty path means the node's objectMaster itself. Otherwise
                        // nodeParent.GetObject resolves the path to a Component.
                        newBtObject.obj = nodeParent.objectMaster;
                        break;
                    }
                    newBtObject.obj = nodeParent.GetObject<Component>(param.path);
                    break;
                case TypeGet.Player:
                    // The player is found by its PlayerControler component. With a path, a
                    // Component is resolved starting from that player object.
                    GameObject PlayerObject = GameObject.FindObjectOfType<PlayerControler>().gameObject;
                    if (string.IsNullOrEmpty(param.path)) {
                        newBtObject.obj = PlayerObject;
                        break;
                    }
                    newBtObject.obj = nodeParent.GetObjectFromObject<Component>(PlayerObject, param.path);
                    break;
                case TypeGet.FindWithName:
                    if(string.IsNullOrEmpty(param.path)) {
                        Debug.LogError(param.label + " は かならずPathの指定が必要です");
                    } else {
                        // GameObject.Find only returns active objects, so the fallback below also
                        // covers inactive ones under the Root-tagged object.
                        newBtObject.obj = GameObject.Find(param.path);
                    }
                    // もし見つからなかったら
                    if(newBtObject.obj == null) {
                        GameObject roomObject = GameObject.FindGameObjectWithTag("Root");
                        // transform.Find takes a child path relative to Root, such as "A/B". If
                        // that misses, every descendant, including inactive ones, is scanned for
                        // an exact name match and the first match is taken.
                        Transform trAsObject = roomObject.transform.Find(param.path);
                        if (trAsObject == null) {
                            trAsObject = System.Array.Find(roomObject.GetComponentsInChildren<Transform>(true),
                                trs => trs.name == param.path);
                        }
                        newBtObject.obj = trAsObject != null ? trAsObject.gameObject : null;
                    }
                    break;
            }

            return newBtObject;
        }

        /// <summary>
        /// TypeBaseがFloatだった場合の処理
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private BT_Object _GetBaseTypeFloat(BT_Param param)
        {
            var newBtObject = new BT_Object();
            newBtObject.param = param;
            float tmpValue;
            // A plain number such as "2.5" is stored directly. The pattern below needs colons, so
            // it leaves such a path alone.
            if (CommonUtillity.FloatTryParse(param.path, out tmpValue)) {
                newBtObject.obj = tmpValue;
            }

            try {
                // Matches "tag:min:max" with decimal or whole bounds; for example, "rand:1.5:3"
                // gives tag "rand" and bounds 1.5 and 3. The pattern is not anchored, so it can
                // match inside a longer path.
                Match m = Regex.Match(param.path, @"(\w+):(\d+\.\d+|\d+):(\d+\.\d+|\d+)");
                if (m.Success && m.Groups.Count == 4) {
                    string randTag = m.Groups[1].Value;
                    var tmp = true;
                    if (!CommonUtillity.FloatTryParse(m.Groups[2].Value, out var inFloatA1)) {
                        tmp = false;
                    }
                    if (!CommonUtillity.FloatTryParse(m.Groups[3].Value, out var inFloatA2)) {
                        tmp = false;
                    }
                    // If either bound fails to parse, the entry becomes a fixed 0.
                    if (!tmp) {
                        newBtObject.obj = 0f;
                        return newBtObject;
                    }
                    // obj starts as 0f so that _UpdateFloat's float check passes. Only the tag
                    // "rand" then rolls, so "rand:1.5:3" yields a value between 1.5 and 3, while
                    // any other tag leaves 0.
                    float retVal = 0f;
                    newBtObject.obj = retVal;
                    newBtObject.arg1 = randTag;
                    newBtObject.arg2 = new float[] { inFloatA1, inFloatA2 };
                    _UpdateFloat(newBtObject);
                }
            } catch (System.Exception e) {
                // A null path makes Regex.Match throw. That is logged, and the entry is returned
                // with whatever obj was set before.
                Debug.LogException(e);
            }

            return newBtObject;
        }

        private BT_Object _GetBaseTypeFloatArray(BT_Param param)
        {
            var newBtObject = new BT_Object();
            newBtObject.param = param;
            // The path is split on '/', '|' or space, and each piece is parsed with
            // CommonUtillity.FloatParse; "1/2.5|3" gives {1, 2.5, 3}. Nothing here catches a
            // failed parse.
            var splits = param.path.Split(new char[] { '/', '|', ' ' });
            var tmpFloatArray = new float[splits.Length];
            for (int i = 0; i < splits.Length; ++i) {
                tmpFloatArray[i] = CommonUtillity.FloatParse(splits[i]);
            }
            newBtObject.obj = tmpFloatArray;
            return newBtObject;
        }

        private BT_Object _GetBaseTypeInteger(BT_Param param)
        {
            var newBtObject = new BT_Object();
            newBtObject.param = param;
            int tmpValue;
            // A whole number such as "4" is stored as an int.
            if (int.TryParse(param.path, out tmpValue)) {
                newBtObject.obj = tmpValue;
            }

            try {
                // Uses the same tag:min:max form as floats, but the bounds must pass int.TryParse.
                // A decimal bound such as "1.5" therefore takes the early return below.
                Match m = Regex.Match(param.path, @"(\w+):(\d+\.\d|\d+):(\d+\.\d|\d+)");
                if (m.Success && m.Groups.Count == 4) {
                    string randTag = m.Groups[1].Value;
                    var tmp = true;
                    if (!int.TryParse(m.Groups[2].Value, out var inIntA1)) {
                        tmp = false;
                    }
                    if (!int.TryParse(m.Groups[3].Value, out var inIntA2)) {
                        tmp = false;
                    }
                    if (!tmp) {
                        newBtObject.obj = 0f;
                        return newBtObject;
                    }
                    // For tag "rand", _UpdateInteger replaces obj with an int: "rand:1:6" calls
                    // Random.Range(1, 7), which gives one of 1 to 6.
                    float retVal = 0f;
                    newBtObject.obj = retVal;
                    newBtObject.arg1 = randTag;
                    newBtObject.arg2 = new int[] { inIntA1, inIntA2 };
                    _UpdateInteger(newBtObject);
                }
            } catch (System.Exception e) {
                Debug.LogException(e);
            }

            return newBtObject;
        }

        private BT_Object _GetBaseTypeReference(BT_Param param)
        {
            // obj is the param's refsObject, stored as it is.
            var newBtObject = new BT_Object
            {
                param = param,
                obj = param.refsObject,
            };
            return newBtObject;
        }

        private BT_Object _GetBaseTypeBool(BT_Param param)
        {
            // Only the exact text "true" gives true; any other path, including null, gives false.
            var newBtObject = new BT_Object
            {
                param = param,
                obj = (param.path == "true")
            };
            return newBtObject;
        }

        private void _UpdateFloat(BT_Object obj)
        {
            // All three must hold, so entries built from a plain number or from a failed parse are
            // never changed here.
            if (!(obj.obj is float) ||
                !(obj.arg1 is string) ||
                !(obj.arg2 is float[])) {
                return;
            }
            string tag = obj.arg1 as string;
            float[] array = obj.arg2 as float[];
            if (tag == "rand") {
                obj.obj = Random.Range(array[0], array[1]);
            }
        }

        private void _UpdateInteger(BT_Object obj)
        {
            // obj.obj is not checked, so the 0f set by _GetBaseTypeInteger can be replaced. Tags
            // other than "rand" keep it.
            if (!(obj.arg1 is string) ||
                !(obj.arg2 is int[])) {
                return;
            }
            string tag = obj.arg1 as string;
            int[] array = obj.arg2 as int[];
            if (tag == "rand") {
                obj.obj = Random.Range(array[0], array[1] + 1);// int型は最大値が含まれないので補正
            }
        }
        protected virtual bool _ContainsKey(string inLabel)
        {
            // Every public reader except GetObject reaches this with the raw label, so an empty
            // label throws there.
            if (string.IsNullOrEmpty(inLabel)) {
                throw new System.Exception("ParamsControler_Base に ラベルが設定されていない！");
            }
            // Requires CreateDict to have run, since dictBtParam is null before that.
            if (dictBtParam.ContainsKey(inLabel)) {
                return true;
            }
            return false;
        }
        protected virtual BT_Object _GetBtObject(string inLabel)
        {
            // Returns null for an unknown label, which the BT_ParamsControler override uses to
            // fall back to the stage table.
            if (dictBtParam.ContainsKey(inLabel)) {
                return dictBtParam[inLabel];
            }
            return null;
        }

        protected virtual bool _SetBtObject(string inLabel, BT_Object inObject)
        {
            // Only replaces an existing entry. An unknown label is not added and the call returns
            // false, which BT_ParamsControler uses to try the stage table.
            if (dictBtParam.ContainsKey(inLabel)) {
                dictBtParam[inLabel] = inObject;
                return true;
            }
            return false;
        }
    }
}
