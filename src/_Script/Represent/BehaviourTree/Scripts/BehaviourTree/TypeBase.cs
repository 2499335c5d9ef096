/*
 * Enumerates six base kinds of BT_Param values, from Object to Integer.
 */
namespace NORROVIO.BehaviourTree
{
/// <summary>
/// BT_Paramの基礎的なType
/// </summary>
public enum TypeBase
{
	Object,
	Float,
	FloatArray,
	Reference,
	Bool,
	Integer,
}
}
