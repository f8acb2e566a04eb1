/// <summary>
/// Three difficulty levels, declared in order from Easy through Hard.
/// </summary>
public enum Difficulty
{
    Easy,
    Normal,
    Hard,
}
