// DataManager が参照する名前空間
namespace RenlaTro.Script
{
}
