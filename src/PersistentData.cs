using System;
using System.Collections.Generic;
using System.Linq;
using Extensions.System;

/// <summary>
/// Everything that is saved: settings, currencies, characters, training and story progress.
/// </summary>
[Serializable]
public class PersistentData
{
    /// <summary>
    /// The most energy that recharging fills to.
    /// </summary>
    public const int maximumEnergy = 5;
    /// <summary>
    /// Training lasts 144 minutes.
    /// </summary>
    public const float trainingMinutes = 144;

    public bool soundOn = true;
    public bool musicOn = true;
    public bool effectsOn = true;
    public string language = "en";

    public int currentEnergy = maximumEnergy;
    public int gems;
    public int lifeCapsules;
    public int plutoniumCapsules;
    public int prestige;
    public long timestampOfLastDailyReward;
    public bool realPurchaseMade;
    /// <summary>
    /// Slots 1: level five, 2: every character, 3: survival combat eight.
    /// </summary>
    public bool[] achievements = new bool[4];

    public PersistentCharacterData[] unlockedCharacters =
    {
        new PersistentCharacterData { identifier = 0, level = 1 },
        new PersistentCharacterData { identifier = 1, level = 1 },
        new PersistentCharacterData { identifier = 2, level = 1 }
    };

    public int trainingCharacterIdentifier = -1;
    public long trainingStartTimestamp;

    public int currentChapterIdentifier = -1;
    /// <summary>
    /// The last completed chapter.
    /// </summary>
    public int previousChapterIdentifier = -1;
    public PersistentTeam currentChapterTeam = new PersistentTeam();
    public int[] currentChapterTraversedNodes = new int[0];
    public PersistentStoryChapterProgress[] chapterProgresses = new PersistentStoryChapterProgress[0];
    public int[] collectedStoryRewards = new int[0];

    /// <summary>
    /// Grows with progress, so the richer of two saves can be told apart.
    /// </summary>
    public long WorthValue
    {
        get
        {
            return prestige * 1000000L + CompletedChapterCount() * 100000L
                + unlockedCharacters.Sum(c => c.level * 1000L + c.experience) + gems;
        }
    }

    public void RechargeEnergy(int amount)
    {
        if (currentEnergy < maximumEnergy)
        {
            currentEnergy = Math.Min(currentEnergy + amount, maximumEnergy);
        }
    }

    #region Characters

    public bool IsCharacterUnlocked(int identifier)
    {
        return GetCharacterData(identifier) != null;
    }

    public PersistentCharacterData GetCharacterData(int identifier)
    {
        return Array.Find(unlockedCharacters, c => c.identifier == identifier);
    }

    /// <summary>
    /// False when the character is already unlocked.
    /// </summary>
    public bool UnlockCharacter(int identifier, int level)
    {
        if (IsCharacterUnlocked(identifier))
        {
            return false;
        }
        unlockedCharacters = unlockedCharacters.Append(
            new PersistentCharacterData { identifier = identifier, level = level }).ToArray();
        return true;
    }

    /// <summary>
    /// Only unlocked characters gain experience.
    /// </summary>
    public void AddExperiencePoints(int identifier, int experience)
    {
        PersistentCharacterData character = GetCharacterData(identifier);
        if (character != null)
        {
            character.experience += experience;
        }
    }

    /// <summary>
    /// Promotes as it is walked: a character levels up while its experience reaches 100 times its
    /// level, up to level 5, keeping the rest. Each promoted identifier is yielded once.
    /// </summary>
    public IEnumerable<int> PromoteCharacters()
    {
        foreach (PersistentCharacterData character in unlockedCharacters)
        {
            bool promoted = false;
            while (character.level < 5 && character.experience >= 100 * character.level)
            {
                character.experience -= 100 * character.level;
                character.level++;
                promoted = true;
            }
            if (promoted)
            {
                yield return character.identifier;
            }
        }
    }

    #endregion

    #region Training

    public void StartTraining(int identifier, DateTime time)
    {
        trainingCharacterIdentifier = identifier;
        trainingStartTimestamp = time.ToUnixMillisecs();
    }

    public TimeSpan RemainingTrainingTime(DateTime now)
    {
        return trainingStartTimestamp.ToDateTimeFromUnixMillisecs().AddMinutes(trainingMinutes) - now;
    }

    public void DecreaseTrainingTime(float minutes)
    {
        trainingStartTimestamp -= (long)(minutes * 60000);
    }

    #endregion

    #region Story

    public void AddTraversedStoryNode(int nodeIdentifier)
    {
        if (!currentChapterTraversedNodes.Contains(nodeIdentifier))
        {
            currentChapterTraversedNodes = currentChapterTraversedNodes.Append(nodeIdentifier).ToArray();
        }
    }

    public int CompletedChapterCount()
    {
        return chapterProgresses.Length;
    }

    #endregion
}
