/*
 * Base tree node: keeps a children list and a parent link, and walks the subtree for setup and
 * ticking. Initialize and Start call a node's own hook before its children's; SetReady resets each
 * node that is not Running, or all when forced, and arms a one-time OnUpdate_Init; Update then
 * runs the subclass OnUpdate and stores its status. tree supplies objectMaster and
 * paramsControler, so it must be set before those are used. Helper methods find components by
 * child path or by tag, and dataGUI holds a Rect used by display text and SetMaxPositionCenter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NORROVIO_Extension;


namespace NORROVIO.BehaviourTree
{
    public class Node
    {
        public string name;

        [Serializable]
        public struct DataGUI
        {
            public Rect rect;
        }

        public DataGUI dataGUI;

        /// <summary> 全体でひとつ </summary>
        public GameObject argGameObject;
        /// <summary> 返り値として戻す </summary>
        public GameObject retGameObject;

        /// <summary> Update で一度でも動いたか </summary>
        protected bool isUpdateFirst { get; private set; }

        /// <summary> 子を表示しないフラグ </summary>
        public virtual bool isHiddenChildren => false;

        /// <summary> 子供リスト </summary>
        public List<Node> children { get; private set; }
        /// <summary> 親 </summary>
        public Node parent { get; private set; }

        /// <summary>
        /// Read here only by the SetReady error log, to tell nodes of one type apart; starts at 0.
        /// </summary>
        public int indexSeriealized { get; set; } = 0;

        /// <summary> 結果 </summary>
        public TypeStatus typeStatus { get; protected set; }
        /// <summary> 結果 </summary>
        public TypeStatus typeStatusResult { get; protected set; }

        /// <summary>
        /// Holds the result SetReady saw before it reset the node, so a subclass can still read the
        /// last outcome afterwards.
        /// </summary>
        public TypeStatus prevTypeStatusResult { get; protected set; }

        /// <summary>
        /// Subclasses return false to refuse more children; Decorator does so once it has one.
        /// </summary>
        public virtual bool enabledAtachChild
        {
            get
            {
                return true;
            }
        }

        public BehaviourTree tree { get; set; }

        /// <summary>
        /// Both this and objectMaster dereference tree, so reading them before tree is set throws a
        /// NullReferenceException.
        /// </summary>
        public BT_ParamsControler paramsControler => tree.paramsControler;

        public virtual bool isValid => true;

        //-------------------------------------------------------------------------------------------
        public GameObject objectMaster => tree.objectMaster;

        /// <summary> コンストラクタ </summary>
        public Node()
        {
            // Only the list and a default rect at (50, 50), size 200 x 100, are set; parent, tree
            // and name stay null.
            children = new List<Node>();
            indexSeriealized = 0;
            dataGUI.rect = new Rect(50, 50, 200, 100);
        }

        /// <summary> 子ノードの追加 </summary>
        public void AddNode(Node node)
        {
            // SetParent runs first, so a node that already has a parent throws before it is added
            // to this list.
            node.SetParent(this);
            children.Add(node);
        }

        /// <summary>
        /// Moves every current child under node, then makes node the only child of this one.
        /// Example: A[B, C].JointNode(J) gives A[J[B, C]]. The ToArray snapshot is needed because
        /// Detach removes entries from children during the loop; node must not have a parent yet.
        /// </summary>
        public void JointNode(Node node)
        {
            var jointNode = node;

            foreach (var it in children.ToArray())
            {
                it.Detach();
                jointNode.AddNode(it);
            }

            AddNode(jointNode);
        }

        /// <summary>
        /// Inserts node between this node and its parent: G[X, this, Y].AddParentNode(P) gives G[X,
        /// Y, P[this]], so the new node goes to the end of G's list. This node must have a parent,
        /// and node must not.
        /// </summary>
        public void AddParentNode(Node node)
        {
            var grandParentNode = parent;
            var parentNode = node;

            Detach();
            grandParentNode.AddNode(parentNode);
            parentNode.AddNode(this);
        }

        public void Detach()
        {
            // Needs a parent; on a node without one, parent is null and this call throws.
            parent.DetachChild(this);

            parent = null;
        }

        public void DetachChild(Node inNode)
        {
            // Only the list changes; Detach clears the removed node's parent field itself.
            children.Remove(inNode);
        }

        //-------------------------------------------------------------------------------------------
        public void SetParent(Node inNode)
        {
            // A node belongs to one parent at a time; Detach it before adding it elsewhere.
            if (parent != null)
            {
                throw new Exception("親がすでにいます");
            }

            parent = inNode;
        }

        //-------------------------------------------------------------------------------------------
        public void SetAllNode(IEnumerable<Node> inNodeAll)
        {
            // Each incoming node must have no parent or SetParent throws part-way, leaving the
            // list partly filled; the old children's parent fields are not cleared here.
            children.Clear();

            foreach (var it in inNodeAll)
            {
                AddNode(it);
            }
        }

        public string GetDispTextAll()
        {
            var dispText = GetDispText();

            int num = 0;
            foreach (var it in children)
            {
                // Each child's full text gets a header with its index and one tab per line, so
                // depth shows as tab count: a grandchild's lines get two tabs. Splitting the
                // trailing newline also adds one empty tabbed line per child.
                var dispTextLocal = string.Format("--child[ {0} ]--\n", num++);
                foreach (var it2 in it.GetDispTextAll().Split('\n'))
                {
                    dispTextLocal += "\t" + it2 + "\n";
                }
                dispText += dispTextLocal;
            }
            return dispText;
        }

        //-------------------------------------------------------------------------------------------
        public virtual string GetDispText()
        {
            var dispText = "name: " + name + "\n";
            dispText += "rect: " + dataGUI.rect + "\n";
            return dispText;
        }

        //-------------------------------------------------------------------------------------------
        /// <summary> 読み込んだ後、一度 </summary>
        public virtual void OnAfterDataLoad() { }

        //-------------------------------------------------------------------------------------------
        /// <summary> SetReadyされたなら実行はされない </summary>
        public void SetReady(bool forceReady = false)
        {
            // Saved even when the reset below is skipped.
            prevTypeStatusResult = typeStatusResult;
            try
            {
                // A Running node keeps its state so an unfinished action carries on; forceReady
                // resets it anyway. Example: after Success the result becomes Ready and OnSetReady
                // runs; while Running nothing changes.
                if (forceReady || typeStatusResult != TypeStatus.Running)
                {
                    isUpdateFirst = true;
                    typeStatusResult = TypeStatus.Ready;
                    OnSetReady();
                }
            }
            catch (Exception e)
            {
                // A failing OnSetReady is logged with objectMaster's name, the node type and
                // indexSeriealized instead of being rethrown, so the rest of the tree is still
                // readied.
                Debug.LogError(string.Format("{0} <- {1} [{2}]", objectMaster.name, GetType().Name, indexSeriealized));
                Debug.LogException(e);
            }

            // Children are readied even when this node was skipped for still Running.
            foreach (var it in children)
            {
                it.SetReady(forceReady);
            }
        }

        //-------------------------------------------------------------------------------------------
        /// <summary> 実行前処理を行うかどうか </summary>
        protected virtual void OnSetReady()
        {
        }

        //-------------------------------------------------------------------------------------------
        public TypeStatus Update()
        {
            // Runs once per SetReady, on the first Update after it; a node never readied skips it,
            // since isUpdateFirst starts false.
            if (isUpdateFirst)
            {
                OnUpdate_Init();
            }

            typeStatusResult = OnUpdate();

            isUpdateFirst = false;

            return typeStatusResult;
        }

        protected virtual void OnUpdate_Init() { }

        /// <summary>
        /// A base Node with no override always fails.
        /// </summary>
        protected virtual TypeStatus OnUpdate()
        {
            return TypeStatus.Failure;
        }

        public virtual bool IsEnableAtachNode(Type inType)
        {
            // ルートは外からなんかダメだって！
            if (inType == typeof(Root))
            {
                return false;
            }

            // IsSubclassOf is strict, so typeof(Node) itself is refused as well as Root.
            return inType.IsSubclassOf(typeof(Node));
        }

        //-------------------------------------------------------------------------------------------
        public void Initialize()
        {
            // Pre-order: the node's own hook runs before any child's.
            OnInitialize();

            foreach (var it in children)
            {
                it.Initialize();
            }
        }

        public void Start()
        {
            // Same order as Initialize; nodes whose OnStart reads paramsControler need tree set
            // before this call.
            OnStart();

            foreach (var it in children)
            {
                it.Start();
            }
        }

        protected virtual void OnStart() { }

        protected virtual void OnInitialize()
        {
        }

        //-------------------------------------------------------------------------------------------
        public T GetObjectFromObject<T>(GameObject inObject, string inPath = "") where T : Component
        {
            // With a non-empty inPath the FindChild extension on inObject is tried first; if it
            // yields nothing, or no path is given, the component on inObject itself is used, and
            // null comes back when neither has one.
            T result = null;
            var objectLocal2 = inObject;
            if (!string.IsNullOrEmpty(inPath))
            {
                result = objectLocal2.FindChild<T>(inPath);
            }

            if (result == null)
            {
                result = objectLocal2.GetComponent<T>();
            }

            return result;
        }

        //-------------------------------------------------------------------------------------------
        public T GetObject<T>(string inPath = "") where T : Component
        {
            // Searches relative to objectMaster, so tree must be set.
            return GetObjectFromObject<T>(objectMaster, inPath);
        }

        //-------------------------------------------------------------------------------------------
        protected T FindTag<T>(string tagName, string objName = "", string pathName = "") where T : Component
        {
            GameObject taggedObject = null;

            // With no objName the first object found with the tag is used; otherwise the first
            // tagged object whose name matches exactly.
            if (string.IsNullOrEmpty(objName))
            {
                taggedObject = GameObject.FindWithTag(tagName);
            }
            else
            {
                // Every object with the tag is fetched and scanned on each call, so cost grows
                // with the number of tagged objects.
                taggedObject = System.Array.Find(GameObject.FindGameObjectsWithTag(tagName), obj => obj.name == objName);
            }

            if (taggedObject == null)
            {
                return null;
            }

            return GetObjectFromObject<T>(taggedObject, pathName);
        }

        protected GameObject FindTagGameObject(string tagName, string objName = "", string pathName = "")
        {
            GameObject taggedObject = null;

            if (string.IsNullOrEmpty(objName))
            {
                taggedObject = GameObject.FindWithTag(tagName);
            }
            else
            {
                taggedObject = System.Array.Find(GameObject.FindGameObjectsWithTag(tagName), obj => obj.name == objName);
            }

            if (taggedObject == null)
            {
                return null;
            }

            // Without pathName the tagged object itself is returned; otherwise the child FindChild
            // finds at that path.
            if (string.IsNullOrEmpty(pathName))
            {
                return taggedObject;
            }
            return taggedObject.FindChild(pathName);
        }

        public void SetMaxPositionCenter(ref Vector2 refPosition)
        {
            // Grows refPosition to the largest rect.max over this node and all descendants, each
            // axis on its own. Example: rect (50, 50, 200, 100) has max (250, 150), so a start of
            // (0, 300) becomes (250, 300).
            var recMax = dataGUI.rect.max;

            float maxLocal_X = recMax.x;
            if (maxLocal_X > refPosition.x)
            {
                refPosition.x = maxLocal_X;
            }

            float maxLocal_Y = recMax.y;
            if (maxLocal_Y > refPosition.y)
            {
                refPosition.y = maxLocal_Y;
            }

            foreach (var it in children)
            {
                it.SetMaxPositionCenter(ref refPosition);
            }
        }

        /// <summary>
        /// Depth-first pre-order over descendants, not including this node: A[B[D], C] yields B, D,
        /// C. Each level adds another nested iterator.
        /// </summary>
        public IEnumerable<Node> GetChildrenRecursion()
        {
            foreach (var it in children)
            {
                yield return it;

                foreach (var it2 in it.GetChildrenRecursion())
                {
                    yield return it2;
                }
            }
        }
    }
}
