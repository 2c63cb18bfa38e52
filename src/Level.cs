/// <summary>
/// Each name is the name of its level scene. None is the value of an unset "cLevel".
/// </summary>
public enum Level
{
    None = 0,
    Construction,
    Autodump,
    Backstreet
}
