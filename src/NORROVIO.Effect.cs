// エフェクトの名前空間 (Underground5 が参照する)
namespace NORROVIO.Effect
{
}
