// RatKingWreckGameOver が参照する名前空間
namespace QuickStart_PlayerSystem
{
}
