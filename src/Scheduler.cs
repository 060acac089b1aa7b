/// <summary>
/// Ticked by Main every frame. Nothing in the game schedules work on it yet.
/// </summary>
public class Scheduler : Singleton<Scheduler>
{
    public void Update()
    {
    }
}
