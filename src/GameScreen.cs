/// <summary>
/// The screens that another scene can ask the main menu to open first.
/// </summary>
public enum GameScreen
{
    Splash,
    Main,
    CharacterSelection,
    TeamSelection,
    StoryChapterSelection,
    StoryProgress
}
