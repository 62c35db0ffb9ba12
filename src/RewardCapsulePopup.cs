using System.Collections;
using System.Collections.Generic;
using PriledexEntity;
using UnityEngine;

/// <summary>
/// Plays the capsule opening, then shows one item popup per reward in turn.
/// </summary>
public class RewardCapsulePopup : Popup
{
    // Inspector value serialization
    [SerializeField] private GameObject capsulePrefab;

    // Other class variables
    private GameObject capsuleInstance;
    private RewardCapsule rewardCapsule;
    private GameObject lights;

    // Property value for the capsule
    public RewardCapsule RewardCapsule
    {
        get => rewardCapsule;
        set
        {
            rewardCapsule = value;
        }
    }

    /// <summary>
    /// Darkens the scene for the capsule effect; needs an object tagged Lights, or this throws.
    /// </summary>
    private void OnEnable()
    {

        lights = GameObject.FindGameObjectWithTag("Lights");
        lights.SetActive(false);
        RenderSettings.ambientLight = Color.black;
    }

    private void OnDisable()
    {
        lights.SetActive(true);
        RenderSettings.ambientLight = Color.white;
    }

    protected override void Awake()
    {
        base.Awake();

        // We create the capsule instance on scene
        capsuleInstance = Instantiate(capsulePrefab);
        // A fixed world position and scale for the capsule model, not placed relative to the UI.
        capsuleInstance.transform.position = new Vector3(0, -0.25f, 0.75f);
        capsuleInstance.transform.localScale = Vector3.one * 0.2f;

        // We start playing the capsule animation
        StartCoroutine(StartPlayingAnimation());
    }

    private IEnumerator StartPlayingAnimation()
    {
        // Waits until the animation is complete
        yield return new WaitForSeconds(2f);

        // For each reward from the reward capsule...
        foreach (RewardCapsuleItem item in rewardCapsule)
        {
            // We show the popup for the item obtained
            RewardCapsuleItemPopup popup = PopupManager.Instance.ShowPopup<RewardCapsuleItemPopup>();
            popup.ObtainRewardItem(item);

            // We wait until the popup is nulled (null equals closed by design)
            while (popup != null)
            {
                yield return null;
            }

            // And, if the item is a new character, then we check the condition for the acheivement
            if(item.ItemType == RewardCapsuleItemType.RandomCharacter)
            {
                // Achievement slot 2 is checked by count once the item popup has closed, after its
                // prize is granted on accept.
                if(!GameManager.Instance.PersistentData.achievements[2])
                {
                    if(GameManager.Instance.PersistentData.unlockedCharacters.Length == GameManager.Instance.CharacterManager.CharacterCount)
                    {
                        GameManager.Instance.PersistentData.achievements[2] = true;
                        PriledexUnit.Achievements.Current.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
						PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
					}
                }
            }
        }

        // Destroy the instance of the capsule and close the popup
        Destroy(capsuleInstance);
        Close();
    }
}
