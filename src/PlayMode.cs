/// <summary>
/// The modes that the game manager's gameMode field can hold.
/// </summary>
public enum PlayMode
{
    Versus,
    Survival,
    Story,
    Practice,
    Training,
    Online
}
