using System;

/// <summary>
/// A level's finish: Execute plays it after a death, and OnEnd is raised when the score window is due.
/// </summary>
public interface IFinish
{
    event EventHandler OnEnd;

    void Execute();

    void RemoveEvents();
}
