/*
 * Holds an empty serializable Data struct, exposed as the data field.
 */
namespace NORROVIO.BehaviourTree
{
	public partial class Selector_From1
	{
		[System.Serializable]
		public struct Data
		{
		}
		public Data data;
	}
}
