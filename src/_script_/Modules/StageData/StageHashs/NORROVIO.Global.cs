// 共通定義の名前空間 (StageHash, HashBase, DebugManager, EnemyManager が参照する)
namespace NORROVIO.Global
{
}
