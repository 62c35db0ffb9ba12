using System;
using System.Collections.Generic;
using System.Linq;
using Extensions.System.Colections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A survival run: a team of three fights random foes one after another until all are knocked out.
/// </summary>
public class SurvivalModeManager : MonoBehaviour
{
    private readonly int experiencePerWin = 20;

    public event Action OnFightRequestSuccess = () => { };
    public event Action<string> OnFightRequestFail = (string a) => { };

    /// <summary>
    /// The fights won in this run.
    /// </summary>
    public int currentCombat;

    private int[] memberIdentifiers = new int[0];
    private float[] memberHealthRatios = new float[0];
    private int fightingMember;

    public int CurrentCombat
    {
        get { return currentCombat; }
    }

    public int CurrentExperiencePoints { get; private set; }

    public bool LastBattleWasVictory { get; private set; }

    public float FightingMemberHealthRatio
    {
        get { return memberHealthRatios[fightingMember]; }
    }

    public bool IsTeamAbleToContinue
    {
        get { return memberHealthRatios.Any(h => h > 0f); }
    }

    public void Initialize(IEnumerable<int> team)
    {
        memberIdentifiers = team.ToArray();
        memberHealthRatios = memberIdentifiers.Select(m => 1f).ToArray();
        currentCombat = 0;
        CurrentExperiencePoints = 0;
    }

    public Extensions.Tuple.Tuple<int, float> GetCharacterStatus(int memberIndex)
    {
        return new Extensions.Tuple.Tuple<int, float>(memberIdentifiers[memberIndex], memberHealthRatios[memberIndex]);
    }

    /// <summary>
    /// Each living member recovers the ratio, up to full health.
    /// </summary>
    public void RecoverHealth(float ratio)
    {
        for (int i = 0; i < memberHealthRatios.Length; i++)
        {
            if (memberHealthRatios[i] > 0f)
            {
                memberHealthRatios[i] = Mathf.Min(1f, memberHealthRatios[i] + ratio);
            }
        }
    }

    /// <summary>
    /// The first living member fights a random character, whose level rises every two combats up
    /// to 5, on a random stage.
    /// </summary>
    public void RequestFight()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        fightingMember = Array.FindIndex(memberHealthRatios, h => h > 0f);
        gameManager.FightManager.SetFoeCustomLevel(Mathf.Min(1 + currentCombat / 2, 5));
        gameManager.FightManager.RequestFight(memberIdentifiers[fightingMember],
            Random.Range(0, gameManager.CharacterManager.CharacterCount),
            gameManager.StageManager.StageIdentifiers.RandomItem(),
            () => OnFightRequestSuccess(), message => OnFightRequestFail(message));
    }

    /// <summary>
    /// Called when a survival fight ends: the member keeps its remaining life, and a win counts.
    /// </summary>
    public void RecordFightResult()
    {
        float healthRatio = UFE.config.player1Character.currentLifePoints / UFE.config.player1Character.lifePoints;
        memberHealthRatios[fightingMember] = healthRatio;
        LastBattleWasVictory = healthRatio > 0f;
        if (LastBattleWasVictory)
        {
            currentCombat++;
            CurrentExperiencePoints += experiencePerWin;
        }
    }
}
