// ビヘイビアツリーの旧名前空間 (BehaviourTree, Composite, Conditional が参照する)
namespace Telvomex.VG.BehaviourTree
{
}
