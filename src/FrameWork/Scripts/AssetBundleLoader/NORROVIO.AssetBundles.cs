// アセットバンドルの名前空間 (TestAssetBundleLoader, LoadByte が参照する)
namespace NORROVIO.AssetBundles
{
}
