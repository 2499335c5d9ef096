// ステートマシンの名前空間 (DebugManager, EnemyManager が参照する)
namespace NORROVIO.StateMachine
{
}
