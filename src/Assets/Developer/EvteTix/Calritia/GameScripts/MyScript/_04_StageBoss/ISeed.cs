/// <summary>
/// 生成直後に初期化される種 (SeedGenerator が生成して呼ぶ)
/// </summary>
public interface ISeed
{
	void Setup();
}
