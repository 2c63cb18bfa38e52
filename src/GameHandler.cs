/// <summary>
/// Declares one public parameterless method, Action, whose body is empty.
/// </summary>
public class GameHandler
{
    public void Action()
    {
    }
}
