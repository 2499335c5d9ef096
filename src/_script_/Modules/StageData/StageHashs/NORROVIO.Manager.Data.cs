// データ管理の名前空間 (DataManager, StageHash, HashBase が参照する)
namespace NORROVIO.Manager.Data
{
}
