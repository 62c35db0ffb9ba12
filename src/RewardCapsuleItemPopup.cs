/*
 * Shows one item from a reward capsule and grants it when the popup is accepted. ObtainRewardItem
 * picks the visible display group, draws a random character for character items and subscribes
 * GiveReward to OnPopupAccept. GiveReward unlocks, levels or converts the character into gems, or
 * adds the counted resource. It then saves, refreshes the upper bar and closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Extensions.System.Colections;
using Extensions.System;
using PriledexEntity;

public class RewardCapsuleItemPopup : Popup {

    [SerializeField] private Sprite energyIcon;
    [SerializeField] private Sprite healIcon;
    [SerializeField] private Sprite plutoniumIcon;
    [SerializeField] private CharacterButton characterButton;
    [SerializeField] private GameObject rewardItemGroup;
    [SerializeField] private GameObject gemGroup;
    [SerializeField] private TextMeshProUGUI generalRewardAmount;
    [SerializeField] private Image generalRewardIcon;
    [SerializeField] private TextMeshProUGUI gemRewardAmount;

    /// <summary>
    /// Kept from ObtainRewardItem so that GiveReward grants the same item that was displayed.
    /// </summary>
    private RewardCapsuleItem rewardCapsuleItem;
    /// <summary>
    /// Drawn once when the item is displayed and reused on accept, so the reward matches the
    /// portrait shown.
    /// </summary>
    private int rewardedCharacterIdentifier;
    private int rewardedCharacterLevel;

    public void ObtainRewardItem(RewardCapsuleItem rewardCapsuleItem)
    {
        this.rewardCapsuleItem = rewardCapsuleItem;
        // Exactly one group ends up active: the character button for character items, the gem
        // group for gems, and the general item group for everything else.
        characterButton.gameObject.SetActive(rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter);
        rewardItemGroup.SetActive(rewardCapsuleItem.ItemType != RewardCapsuleItemType.RandomCharacter && rewardCapsuleItem.ItemType != RewardCapsuleItemType.Gem);
        gemGroup.SetActive(rewardCapsuleItem.ItemType == RewardCapsuleItemType.Gem);

        if(rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter)
        {
            rewardedCharacterIdentifier = GameManager.Instance.CharacterManager.GetAllIdentifiers().RandomItem();
            // For character items, ItemAmount is the level granted, not a count.
            rewardedCharacterLevel = rewardCapsuleItem.ItemAmount;

            GameCharacter rewardedCharacter = GameManager.Instance.CharacterManager.GetCharacter(rewardedCharacterIdentifier);
            characterButton.CharacterSprite = rewardedCharacter.Portrait;
            characterButton.SetLevel(rewardedCharacterLevel);
            // Marked non-responsive because here it only displays the reward.
            characterButton.IsResponsive = false;
        }
        else if(rewardCapsuleItem.ItemType == RewardCapsuleItemType.Gem)
        {
            gemRewardAmount.text = rewardCapsuleItem.ItemAmount.ToString();
        }
        else
        {
            // Types without a matching case keep whatever icon the prefab already had.
            generalRewardAmount.text = rewardCapsuleItem.ItemAmount.ToString();
            switch (rewardCapsuleItem.ItemType)
            {
                case RewardCapsuleItemType.EnergyCapsule:
                    generalRewardIcon.sprite = energyIcon;
                    break;

                case RewardCapsuleItemType.HealCpasule:
                    generalRewardIcon.sprite = healIcon;
                    break;

                case RewardCapsuleItemType.PlutoniumCapsule:
                    generalRewardIcon.sprite = plutoniumIcon;
                    break;

                default:
                    break;
            }
        }

        // Each call adds another subscription, so calling this twice on one popup grants the
        // reward twice.
        OnPopupAccept += GiveReward;
    }

    private void GiveReward()
    {
        if(rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter)
        {
            // We try to unlock the character
            bool successfullyUnlocked = GameManager.Instance.PersistentData.UnlockCharacter(rewardedCharacterIdentifier, rewardedCharacterLevel);
            // When UnlockCharacter returns false, the reward becomes either gems or extra levels
            // on the owned copy.
            if (!successfullyUnlocked)
            {
                // The check reads the character from CharacterManager, not the player's saved
                // copy; at Level 5 the reward turns into gems.
                if(GameManager.Instance.CharacterManager.GetCharacter(rewardedCharacterIdentifier).Level == 5)
                {
                    string gemAmount = "100";
                    // Gems scale with the rewarded level: 1 gives 200, 2 gives 400, 3 gives 800, 4
                    // gives 1200 and 5 gives 1600; any other level keeps 100.
                    if (rewardedCharacterLevel == 1)
                    {
                        gemAmount = "200";
                    }
                    if (rewardedCharacterLevel == 2)
                    {
                        gemAmount = "400";
                    }
                    if (rewardedCharacterLevel == 3)
                    {
                        gemAmount = "800";
                    }
                    if (rewardedCharacterLevel == 4)
                    {
                        gemAmount = "1200";
                    }
                    if (rewardedCharacterLevel == 5)
                    {
                        gemAmount = "1600";
                    }
                    MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
                    popup.TitleText = Localization.GetStringFormatted("Popup.RepeatedHero.Title");
                    // The amount is kept as a string for the caption and parsed back to an int
                    // when it is added to gems.
                    popup.CaptionText = Localization.GetStringFormatted("Popup.RepeatedHero.Caption", (object)gemAmount);
                    GameManager.Instance.PersistentData.gems += int.Parse(gemAmount);
                }
                else
                {
                    // If it can't be unlocked, then we give the character some experience
                    foreach (PersistentCharacterData character in GameManager.Instance.PersistentData.unlockedCharacters)
                    {
                        if (character.identifier == rewardedCharacterIdentifier)
                        {
                            // Adds the rewarded levels to the matching owned entry, bounded by
                            // ClampTo(0, 5); for example, level 4 plus 3 gives 7, held at 5.
                            character.level = (character.level + rewardedCharacterLevel).ClampTo(0, 5);
                        }
                    }
                }
                PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
            }
        }
        else
        {
            switch (rewardCapsuleItem.ItemType)
            {
                case RewardCapsuleItemType.EnergyCapsule:
                    // Energy is added directly here, without going through RechargeEnergy.
                    GameManager.Instance.PersistentData.currentEnergy += rewardCapsuleItem.ItemAmount;
                    break;

                case RewardCapsuleItemType.Gem:
                    GameManager.Instance.PersistentData.gems += rewardCapsuleItem.ItemAmount;
                    break;

                case RewardCapsuleItemType.HealCpasule:
                    GameManager.Instance.PersistentData.lifeCapsules += rewardCapsuleItem.ItemAmount;
                    break;

                case RewardCapsuleItemType.PlutoniumCapsule:
                    GameManager.Instance.PersistentData.plutoniumCapsules += rewardCapsuleItem.ItemAmount;
                    break;

                default:
                    break;
            }
        }

        PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
        // Refreshes the upper bar so the new gem, energy or capsule counts show at once.
        ScreenManager.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        Close();
    }
}
