/// <summary>
/// Static and memberless: cannot be instantiated and provides nothing.
/// </summary>
public static class BasicClass
{
}
