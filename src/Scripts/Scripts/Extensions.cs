// Slow_Status が参照する名前空間
namespace Extensions
{
}
