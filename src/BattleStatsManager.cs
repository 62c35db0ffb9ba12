/*
 * Counts the attacks, hits and longest combo of each fight from UFE events, subscribed in Awake
 * and removed in OnDestroy. A game begin replaces BattleStats and resets the combo, and each move
 * or hit is credited to player 1 or the foe by comparing the attacker with the configured player 1
 * character.
 */
using UnityEngine;

/// <summary>
/// Counts the attacks and hits of the running fight from the fighting engine's events.
/// </summary>
public class BattleStatsManager : MonoBehaviour
{
    private int currentCombo;

    public BattleStats BattleStats { get; private set; } = new BattleStats();

    private void Awake()
    {
        UFE.OnGameBegin += UFE_OnGameBegin;
        UFE.OnMove += UFE_OnMove;
        UFE.OnHit += UFE_OnHit;
    }

    private void OnDestroy()
    {
        UFE.OnGameBegin -= UFE_OnGameBegin;
        UFE.OnMove -= UFE_OnMove;
        UFE.OnHit -= UFE_OnHit;
    }

    private void UFE_OnGameBegin(CharacterInfo player1, CharacterInfo player2)
    {
        BattleStats = new BattleStats();
        currentCombo = 0;
    }

    private void UFE_OnMove(CharacterInfo attacker, MoveInfo move)
    {
        if (attacker == UFE.config.player1Character)
        {
            BattleStats.selfAttacks++;
        }
        else
        {
            BattleStats.foeAttacks++;
        }
    }

    private void UFE_OnHit(CharacterInfo attacker, MoveInfo move, float damage)
    {
        if (attacker == UFE.config.player1Character)
        {
            BattleStats.selfSuccessfulHits++;
            // Self, self, foe, self hits give combos 1, 2, 0, 1, leaving maximumCombo 2.
            currentCombo++;
            BattleStats.maximumCombo = Mathf.Max(BattleStats.maximumCombo, currentCombo);
        }
        else
        {
            BattleStats.foeSuccessfulHits++;
            currentCombo = 0;
        }
    }
}
