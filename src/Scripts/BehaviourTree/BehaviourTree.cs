/*
 * Holds a node tree rooted at a Root node and flattens it for Unity serialization. Before
 * serializing, a depth-first walk writes each node into serializableData under a preorder index
 * and records its child indices in listHierarchyNode. After deserializing, an index-to-node map is
 * rebuilt, each node's children are reattached from that list, and the node whose indexSeriealized
 * is 0 becomes the root. At run time SetMaster must run before Start, and value and object lookups
 * are forwarded to the owning BehaviourPlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Telvomex.VG.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// Behaviour tree.
	/// </summary>
	[Serializable]
	public class BehaviourTree : ISerializationCallbackReceiver
	{
		/// <summary>
		/// ハイアラーキー表示用のノード情報
		/// </summary>
		[Serializable]
		public struct HierarchyNode
		{
			public string name;
			public int index;
			public List<int> children;
		}
		/// <summary>
		/// Read through btPlayer, so these work only after SetMaster.
		/// </summary>
		public string animPrefix {
			get {
				return this.btPlayer.animPrefix;
			}
		}
		public bool useAnimPrefix {
			get {
				return this.btPlayer.useAnimPrefix;
			}
		}

		public GameObject objectMaster { get; private set;}
		public BehaviourPlayer btPlayer { get; private set;}
		public BT_ParamsControler paramsControler { get; private set;}

		public List<HierarchyNode> listHierarchyNode;
		public SerializableData serializableData;
		public Root nodeRoot;
		public Node copyNodeTmp {get;set;}

		//コンストラクタ
		public BehaviourTree()
		{
			//動的変数の初期化
			this.nodeRoot = new Root();
		}



		/// <summary>
		/// ノードに番号を振り直す
		/// </summary>
		public void Renumbering(){

			int serialNumber = 0;
			this._Renumbering (this.nodeRoot, serialNumber);
		}

		/// <summary>
		/// Assigns preorder indices, with each child subtree continuing from the index the previous
		/// one returned. For a root with children A (which has child C) and B, this gives root 0, A
		/// 1, C 2 and B 3, and returns the next free index, 4.
		/// </summary>
		int _Renumbering(Node inNode, int inIndex)
		{
			inNode.indexSeriealized = inIndex++;
			foreach (var child in inNode.children)
			{
				inIndex = this._Renumbering (child, inIndex);
			}
			return inIndex;
		}

		//色々ある。
		//シリアライズする前に呼ばれる
		public void OnBeforeSerialize ()
		{
			// Both containers are rebuilt on each serialization, so entries do not pile up across
			// saves.
			this.listHierarchyNode = new List<HierarchyNode> ();
			this.serializableData = new SerializableData();

			int index = 0;
			this._CreateNode (index, this.nodeRoot);
		}

		//再帰的に探査しながら最終的な階層を作り上げる　ハッシュ的なマップを作る
		int _CreateNode(int inIndex, Node inNode)
		{

			// inIndex is this node's own index. It follows the same preorder numbering as
			// _Renumbering: in the example tree, the root writes 0, A gets 1, C gets 2 and B gets
			// 3.
			var parentIndex = inIndex;
			var nodeParent = new HierarchyNode ();
			nodeParent.index = parentIndex;

			//カレントノードをシリアライズ
			serializableData.SetWriteData (parentIndex, inNode);

			var childIndexes = new List<int>();
			foreach (var child in inNode.children)
			{
				//子供の位置するインデックス
				childIndexes.Add(++inIndex);

				//いけいけ！ 再帰的にチェック
				inIndex = this._CreateNode (inIndex, child);
			}

			// A parent is added only after all of its descendants, so the list ends up in
			// post-order; for the example tree that is C, A, B, root.
			nodeParent.children = childIndexes;

			//やっと出来上がった
			this.listHierarchyNode.Add (nodeParent);

			// Returns the last index used rather than the next free one, so the caller's ++inIndex
			// lands on the next free slot.
			return inIndex;
		}


		//色々ある。
		//デシリアライズした後に呼ばれる
		public void OnAfterDeserialize ()
		{
			var dictIndex2Node = serializableData.CreateDictionaryIndex2Node ();
			// Each restored node gets its tree back-reference before any hierarchy is rebuilt.
			foreach (var nod in dictIndex2Node.Values) {
				nod.tree = this;
			}

			//きれいに直す
			foreach (var hierarchyNode in this.listHierarchyNode) {
			
				// The dictionary indexer throws if a recorded index has no serialized node.
				var node = dictIndex2Node [hierarchyNode.index];

				//AllNodeをnew 
				node.SetAllNode (hierarchyNode.children.Select( index => dictIndex2Node [index] ));

				//ルート代入
				if (node.indexSeriealized == 0) {
					// A non-Root node at index 0 is only logged, and nodeRoot is left unchanged.
					if( node is Root ){
						this.nodeRoot = node as Root;
					}else{
						Debug.LogError("index 0 がRootNodeじゃありません");
					}
				}
			}
		}

		/// <summary>
		/// ツリーの初期化
		/// </summary>
		public void Initialize(){
			this.nodeRoot.Initialize();
		}

		/// <summary>
		/// スタート
		/// </summary>
		public void Start()
		{
			//PlayFlag初期化
			this.paramsControler.Start (this.nodeRoot);
			// paramsControler is created only in SetMaster, so Start depends on SetMaster having
			// run first.
			this.nodeRoot.Start();
		}

		public string GetBTValue(string inKey ){
			return this.btPlayer.GetBTValue (inKey);
		}

		public void SetBTValue(string inKey, string inValue ){
			this.btPlayer.SetBTValue (inKey, inValue);
		}

		public BT_Object GetBT_Object(string inKey ){
			return this.btPlayer.GetBT_Object (inKey);
		}

		public void SetBT_Object(string inKey, BT_Object in_Object ){
			this.btPlayer.SetBT_Object (inKey, in_Object);
		}

		/// <summary>
		/// BehaviourPlayerクラスをセットすることで、共通パラメータにアクセス出来るようにする
		/// </summary>
		/// <param name="inPlayer">In player.</param>
		public void SetMaster( BehaviourPlayer inPlayer ){
			this.objectMaster = inPlayer.gameObject;
			this.btPlayer = inPlayer;
			// A new controller is created on every call, set up from the player's parameter arrays
			// and cognate.
			this.paramsControler = new BT_ParamsControler ();
			this.paramsControler.Setup (this.btPlayer.bt_paramArrays, this.btPlayer.cognate);
		}

		/// <summary>
		/// アップデートです 
		/// 最初のノードから順番にアップデート
		/// </summary>
		public void Update()
		{
			// The root is marked not ready before each update; AllReset makes the same call with
			// true.
			this.nodeRoot.SetReady(false);
			this.nodeRoot.Update();
		}

		/// <summary>
		/// 全てのノードをReadyに変更
		/// </summary>
		public void AllReset(){
			this.nodeRoot.SetReady (true);
		}

		/// <summary>
		/// ツリー内の全ノードへアクセス
		/// </summary>
		/// <returns>The all node.</returns>
		/// <param name="isContainRoot">If set to <c>true</c> is contain root.</param>
		public IEnumerable<Node> GetAllNode(bool isContainRoot = true)
		{
			// When asked for, the root is yielded first, followed by whatever GetChildrenRecursion
			// yields.
			if (isContainRoot) {
				yield return this.nodeRoot;
			}
			foreach (var child in this.nodeRoot.GetChildrenRecursion ()) {
				yield return child;
			}
		}
	}
}
