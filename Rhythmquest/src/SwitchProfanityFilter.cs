/// <summary>
/// Player-written text passes the console's own profanity filter on Switch; that filter is the
/// console's service, and on every other platform the text is shown unchanged.
/// </summary>
public static class SwitchProfanityFilter
{
    public static string Filter(string text) => text;
}
