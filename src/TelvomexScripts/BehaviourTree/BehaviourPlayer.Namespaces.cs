// BehaviourPlayer が参照する名前空間
namespace NORROVIO.Controler.MedicineItem
{
}
namespace NORROVIO.Utilitys
{
}
namespace NORROVIO.Utility.PlayerAction
{
}
