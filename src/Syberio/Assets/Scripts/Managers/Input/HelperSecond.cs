// InputManager が参照する名前空間
namespace HelperSecond
{
}
