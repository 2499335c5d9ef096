/*
 * Spawns copies of m_Seed at randomly chosen marked positions after random intervals, keeping at
 * most m_Max alive. Spawning starts only after NotifyManagerSetupEnded, and because it runs in
 * Update, disabling the component pauses it.
 */
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// 上から降ってくる綿毛の処理
/// </summary>
public class SeedGenerator : MonoBehaviour, ISequenceObserver
{
	[LabelText("元になる種")]
	public GameObject m_Seed;
	[LabelText("想定最大生成数")]
	public int m_Max = 5;
	[LabelText("発生間隔")]
	public Vector2 m_SpawnInterval;
	[LabelText("発生予定箇所")]
	public Transform[] m_PosArray;

	private GameObject[] m_InstArray;
	private bool m_Update;
	private float m_Time;

	private EnemyManager m_EnemyManager;
	public void NotifyManagerSetupEnded()
	{
		m_Update = true;
		m_Time = UnityEngine.Random.Range(m_SpawnInterval.x, m_SpawnInterval.y);
		m_EnemyManager = Finder.GetManager<EnemyManager>();
	}

	void Awake()
	{
		m_InstArray = new GameObject[m_Max];	
	}

	void Update()
	{
		if (!m_Update)
		{
			return;
		}

		// When every slot is filled the method returns with the timer still at or below zero, so a
		// spawn is retried every frame until a slot empties. A destroyed seed compares equal to
		// null and so frees its slot.
		m_Time -= Time.deltaTime;
		if (m_Time <= 0)
		{
			int space = -1;
			for (int i = 0; i < m_InstArray.Length; ++i)
			{
				if (m_InstArray[i] == null)
				{
					space = i;
					break;
				}
			}
			if (space < 0)
			{
				return;
			}
			var ar = m_PosArray[Random.Range(0, m_PosArray.Length)];
			var obj = GameObject.Instantiate(m_Seed);
			obj.transform.parent = transform.parent;
			obj.transform.position = ar.transform.position;
			(obj.GetComponent<MonoBehaviour>() as ISeed).Setup();

			m_EnemyManager.SortEnemyRendererByTail(obj.GetComponent<SpriteRenderer>());
			m_InstArray[space] = obj;

			m_Time = Random.Range(m_SpawnInterval.x, m_SpawnInterval.y);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.cyan;
		for (int i = 0; i < m_PosArray.Length; i++)
		{
			Gizmos.DrawSphere(m_PosArray[i].position, 0.05f);
		}
	}
}
