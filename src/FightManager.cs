/*
 * Turns a request for a fight into the fighting engine's configuration and answers the engine's
 * pause and game end with the matching popups. RequestFight checks energy, then a coroutine loads
 * the two characters and the stage, builds both CharacterInfos and the stage options, and raises
 * OnFightPreparationReady or OnFightPreparationFail. A custom foe level set beforehand applies
 * only to the next request.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Prepares a fight for the fighting engine and answers the engine's pause and game end with the
/// mode's popups.
/// </summary>
public class FightManager : MonoBehaviour
{
    /// <summary>
    /// Empty handlers let both events be raised with no subscribers.
    /// </summary>
    public event Action OnFightPreparationReady = () => { };
    public event Action<string> OnFightPreparationFail = (string a) => { };

    /// <summary>
    /// The next fight's foe level; 0 means the foe's own level.
    /// </summary>
    private int foeCustomLevel;

    public GameCharacter PlayerGameCharacter { get; private set; }

    public int FoeEffectiveLevel { get; private set; }

    private void Awake()
    {
        UFE.OnGamePaused += UFE_OnGamePaused;
        UFE.OnGameEnds += UFE_OnGameEnds;
    }

    private void OnDestroy()
    {
        UFE.OnGamePaused -= UFE_OnGamePaused;
        UFE.OnGameEnds -= UFE_OnGameEnds;
    }

    public void SetFoeCustomLevel(int level)
    {
        foeCustomLevel = level;
    }

    /// <summary>
    /// Versus, survival and story fights cost one energy; without it the insufficient energy popup
    /// shows and the request fails.
    /// </summary>
    public void RequestFight(int playerCharacter, int foeCharacter, int stageIdentifier)
    {
        int foeLevel = foeCustomLevel;
        // The custom level is consumed here, before the energy check, so a refused request drops
        // it too.
        foeCustomLevel = 0;
        PlayMode gameMode = Singleton<GameManager>.Instance.gameMode;
        bool costsEnergy = gameMode == PlayMode.Versus || gameMode == PlayMode.Survival || gameMode == PlayMode.Story;
        // Zero energy or less refuses only the modes that cost energy; other modes go ahead.
        if (costsEnergy && Singleton<GameManager>.Instance.PersistentData.currentEnergy <= 0)
        {
            Singleton<PopupManager>.Instance.ShowPopup<InsufficientEnergyPopup>();
            OnFightPreparationFail("Not enough energy.");
            return;
        }
        StartCoroutine(StartPreparingFight(playerCharacter, foeCharacter, stageIdentifier, foeLevel, costsEnergy));
    }

    /// <summary>
    /// The same request, answered once through the callbacks instead of the events.
    /// </summary>
    public void RequestFight(int playerCharacter, int foeCharacter, int stageIdentifier, Action onReady, Action<string> onFail)
    {
        // Both delegates are declared before assignment so each can remove the other; whichever
        // fires first detaches both, and they are added before RequestFight because an energy
        // failure is raised at once.
        Action ready = null;
        Action<string> fail = null;
        ready = () =>
        {
            OnFightPreparationReady -= ready;
            OnFightPreparationFail -= fail;
            onReady();
        };
        fail = message =>
        {
            OnFightPreparationReady -= ready;
            OnFightPreparationFail -= fail;
            onFail(message);
        };
        OnFightPreparationReady += ready;
        OnFightPreparationFail += fail;
        RequestFight(playerCharacter, foeCharacter, stageIdentifier);
    }

    private IEnumerator StartPreparingFight(int playerCharacter, int foeCharacter, int stageIdentifier, int foeLevel, bool costsEnergy)
    {
        CharacterManager characterManager = Singleton<GameManager>.Instance.CharacterManager;
        foreach (int character in new[] { playerCharacter, foeCharacter })
        {
            // Only definitions not yet loaded are requested; the retrieval coroutines wait one
            // frame before loading.
            if (!characterManager.IsCharacterDownloaded(character))
            {
                characterManager.RetrieveFullCharacter(character);
            }
        }
        // Definitions load on the next frame.
        yield return null;
        // Waiting two frames lets the retrievals started above, which load after one frame, finish
        // before the check.
        yield return null;

        GameStage stage = Singleton<GameManager>.Instance.StageManager.GetGameStage(stageIdentifier);
        // The stage definition is loaded again on every request, unlike the characters.
        stage.StageDefinition = Resources.Load<StageDefinition>(stage.DefinitionPath.Path);
        if (!characterManager.IsCharacterDownloaded(playerCharacter) || !characterManager.IsCharacterDownloaded(foeCharacter)
            || stage.StageDefinition == null)
        {
            OnFightPreparationFail("The fight could not be loaded.");
            yield break;
        }

        // Energy is taken only once everything has loaded, so a load failure costs nothing.
        if (costsEnergy)
        {
            Singleton<GameManager>.Instance.PersistentData.currentEnergy--;
        }
        PlayerGameCharacter = characterManager.GetCharacter(playerCharacter);
        GameCharacter foe = characterManager.GetCharacter(foeCharacter);
        // With no custom level the foe's own Level is used; after SetFoeCustomLevel(12) the foe
        // fights at 12.
        FoeEffectiveLevel = foeLevel > 0 ? foeLevel : foe.Level;
        UFE.config.player1Character = CreateCharacterInfo(PlayerGameCharacter);
        // A story or survival member starts the fight with the health it has left.
        GameManager gameManager = Singleton<GameManager>.Instance;
        // Life points 1000 and a health ratio of 0.4 start the player at 400; other modes start at
        // full life.
        UFE.config.player1Character.currentLifePoints = UFE.config.player1Character.lifePoints
            * (gameManager.gameMode == PlayMode.Story ? gameManager.StoryModeManager.PlayerTeam.SelectedMember.HealthRatio
            : gameManager.gameMode == PlayMode.Survival ? gameManager.SurvivalModeManager.FightingMemberHealthRatio : 1f);
        UFE.config.player2Character = CreateCharacterInfo(foe);
        UFE.config.selectedStage = new StageOptions
        {
            stageName = stage.Name,
            prefab = stage.StageDefinition.prefab,
            music = stage.StageDefinition.music
        };
        OnFightPreparationReady();
    }

    /// <summary>
    /// The engine gets the regular, combo and signature moves, all tagged.
    /// </summary>
    private CharacterInfo CreateCharacterInfo(GameCharacter character)
    {
        // A new CharacterInfo for each fight, the object BattleStatsManager compares attackers
        // against.
        CharacterInfo characterInfo = ScriptableObject.CreateInstance<CharacterInfo>();
        characterInfo.characterName = character.Name;
        characterInfo.characterPrefab = character.CharacterDefinition.characterPrefab;
        if (character.RegularMoveSet != null)
        {
            characterInfo.moves.AddRange(character.RegularMoveSet.Moves);
        }
        if (character.ComboSet != null)
        {
            characterInfo.moves.AddRange(character.ComboSet.ComboMoves);
        }
        if (character.SignatureMoves != null)
        {
            // Missing signature moves are skipped one by one, so a character with only an intro
            // still gets it.
            foreach (MoveInfo move in new[] { character.SignatureMoves.Intro, character.SignatureMoves.Special, character.SignatureMoves.Ultimate })
            {
                if (move != null)
                {
                    characterInfo.moves.Add(move);
                }
            }
        }
        return characterInfo;
    }

    private void UFE_OnGamePaused(bool paused)
    {
        // Closing the pause popup resumes the fight.
        if (paused)
        {
            // Each pause shows a new popup; unpausing shows nothing.
            Singleton<PopupManager>.Instance.ShowPopup<PauseGamePopup>().OnPopupClose += () => UFE.PauseGame(false);
        }
    }

    /// <summary>
    /// Survival records the result before its popup reads it.
    /// </summary>
    private void UFE_OnGameEnds(CharacterInfo winner, CharacterInfo loser)
    {
        switch (Singleton<GameManager>.Instance.gameMode)
        {
            case PlayMode.Survival:
                Singleton<GameManager>.Instance.SurvivalModeManager.RecordFightResult();
                Singleton<PopupManager>.Instance.ShowPopup<SurvivalModeEndPopup>();
                break;
            case PlayMode.Story:
                Singleton<PopupManager>.Instance.ShowPopup<StoryModeEndPopup>();
                break;
            default:
                Singleton<PopupManager>.Instance.ShowPopup<VersusModeEndPopup>();
                break;
        }
    }
}
