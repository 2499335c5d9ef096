/// <summary>
/// 残りのプリースト数を数える (Laboratory2 が実装し、PriestIns が参照する)
/// </summary>
public interface IPriestInsCounter
{
	/// <summary>
	/// Count of priests still remaining.
	/// </summary>
	int RemainPriestNum { get; }
}
