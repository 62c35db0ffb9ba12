using UnityEngine;

/// <summary>
/// Lives across scenes and holds the saved progress, the current mode and the game's managers,
/// which are components of the same prefab.
/// </summary>
[Prefab("GameManager", true)]
public class GameManager : Singleton<GameManager>
{
    public GameScreen mainMenuInitialScreen;
    public PlayMode gameMode;
    public bool isNetworkHost;

    public PersistentData PersistentData { get; set; }

    public GameHost GameHost { get; } = new GameHost();
    public GameClient GameClient { get; } = new GameClient();

    public CharacterManager CharacterManager => GetComponent<CharacterManager>();
    public StageManager StageManager => GetComponent<StageManager>();
    public FightManager FightManager => GetComponent<FightManager>();
    public BattleStatsManager BattleStatsManager => GetComponent<BattleStatsManager>();
    public TimeManager TimeManager => GetComponent<TimeManager>();
    public SurvivalModeManager SurvivalModeManager => GetComponent<SurvivalModeManager>();
    public StoryModeManager StoryModeManager => GetComponent<StoryModeManager>();
}
