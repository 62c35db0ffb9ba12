// Stand-in for the fighting engine (not rebuilt): a plain fight that a person drives with commands from the player.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UFE : MonoBehaviour
{
    public static GlobalInfo config = new GlobalInfo();
    private static List<DelayedAction> delayedSynchronizedActions = new List<DelayedAction>();

    public static event Action<CharacterInfo, CharacterInfo> OnGameBegin = delegate { };
    public static event Action<CharacterInfo, MoveInfo> OnMove = delegate { };
    public static event Action<CharacterInfo, MoveInfo, float> OnHit = delegate { };
    public static event Action<bool> OnGamePaused = delegate { };
    public static event Action<CharacterInfo, CharacterInfo> OnGameEnds = delegate { };

    static UFE fight;
    static bool over, paused;
    static readonly int[] nextMove = new int[2];
    static CharacterInfo started;
    static float startingLife;

    public static ControlsScript GetPlayer1() => new ControlsScript { myInfo = config.player1Character };
    public static ControlsScript GetPlayer2() => new ControlsScript { myInfo = config.player2Character };

    public static void SetMusicVolume(float volume) => config.musicVolume = volume;
    public static void SetSoundFXVolume(float volume) => config.soundfxVolume = volume;

    void Start()
    {
        fight = this;
        over = paused = false;
        nextMove[0] = nextMove[1] = 0;
        CharacterInfo p1 = config.player1Character, p2 = config.player2Character;
        // Player 1 begins with the life the game gave it, again on a retry; player 2 at full life.
        if (ReferenceEquals(p1, started)) p1.currentLifePoints = startingLife;
        else (started, startingLife) = (p1, p1.currentLifePoints);
        p2.currentLifePoints = p2.lifePoints;
        Debug.Log($"UFE: fight begins on {config.selectedStage?.stageName}");
        PrintPlayer(1, p1);
        PrintPlayer(2, p2);
        OnGameBegin(p1, p2);
    }

    void OnDestroy()
    {
        if (ReferenceEquals(fight, this)) fight = null;
    }

    static void PrintPlayer(int number, CharacterInfo info)
    {
        Debug.Log($"UFE: player {number} {info.characterName}, life {info.currentLifePoints}/{info.lifePoints}");
        foreach (MoveInfo move in info.moves)
        {
            MoveInfo[] links = move.frameLinks.Length > 0 ? move.frameLinks[0].linkableMoves : new MoveInfo[0];
            Debug.Log($"UFE:   move {move.moveName} ({move.description}) links to: {Names(links)}; after: {Names(move.previousMoves)}");
        }
    }

    static string Names(MoveInfo[] moves)
    {
        if (moves == null || moves.Length == 0) return "none";
        return string.Join(", ", Array.ConvertAll(moves, m => m == null ? "null" : m.moveName));
    }

    public static void Attack(int player, float damage)
    {
        if (fight is null || over || paused || (player != 1 && player != 2))
        {
            Debug.Log("UFE: attack refused: " + (fight is null ? "no fight runs" :
                over ? "the fight is over" : paused ? "the game is paused" : "player must be 1 or 2"));
            return;
        }
        CharacterInfo attacker = player == 1 ? config.player1Character : config.player2Character;
        CharacterInfo defender = player == 1 ? config.player2Character : config.player1Character;
        MoveInfo move = null;
        if (attacker.moves.Count > 0) move = attacker.moves[nextMove[player - 1]++ % attacker.moves.Count];
        string text = $"UFE: {attacker.characterName} attacks with {(move == null ? "no move" : move.moveName)}: ";
        OnMove(attacker, move);
        if (damage <= 0)
        {
            Debug.Log(text + "miss");
            return;
        }
        defender.currentLifePoints = Math.Max(0f, defender.currentLifePoints - damage);
        Debug.Log(text + $"hit for {damage}, {defender.characterName} {defender.currentLifePoints}/{defender.lifePoints}");
        OnHit(attacker, move, damage);
        if (defender.currentLifePoints <= 0f)
        {
            over = true;
            Debug.Log($"UFE: {attacker.characterName} wins");
            OnGameEnds(attacker, defender);
        }
    }

    public static void PauseGame(bool pause)
    {
        if (fight is null) return;
        paused = pause;
        Debug.Log(pause ? "UFE: game paused" : "UFE: game resumed");
        OnGamePaused(pause);
    }
}

public class GlobalInfo
{
    public CharacterInfo player1Character, player2Character;
    public StageOptions selectedStage;
    public float musicVolume = 1, soundfxVolume = 1;
}

public class StageOptions
{
    public string stageName;
    public GameObject prefab;
    public AudioClip music;
}

public class CharacterInfo : ScriptableObject
{
    public string characterName;
    public GameObject characterPrefab;
    public float lifePoints = 1000;
    public float currentLifePoints = 1000;
    public List<MoveInfo> moves = new List<MoveInfo>();
}

public class ControlsScript
{
    public CharacterInfo myInfo;
    public float currentLifePoints => myInfo.currentLifePoints;
    public float lifePoints => myInfo.lifePoints;
}

public class MoveInfo : ScriptableObject
{
    public string moveName;
    public string description;
    public FrameLink[] frameLinks = new FrameLink[0];
    public MoveInfo[] previousMoves = new MoveInfo[0];
}

[Serializable]
public class FrameLink
{
    public MoveInfo[] linkableMoves = new MoveInfo[0];
}

public class DelayedAction { }
