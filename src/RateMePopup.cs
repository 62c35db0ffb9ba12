/*
 * Lets the player pick a star rating. Accepting sets "RateMeShown" in PlayerPrefs and opens the
 * game link when four or more stars are chosen.
 */
using System.Collections.Generic;
using Extensions.UnityEngine;
using UnityEngine;
using UnityEngine.UI;

public class RateMePopup : Popup
{
    //Star links
    [Header("Graphic definitions")]
    [SerializeField] private Transform starHolder;
    [SerializeField] private Sprite enabledStarGraphic;
    [SerializeField] private Sprite disabledStarGraphic;

    //Redirect URI
    [Header("Redirect URI")]
    [SerializeField] private string androidGameURI;
    [SerializeField] private string iosGameURI;

    private List<Image> starImageList;
    /// <summary>
    /// Starts at 5, so accepting without touching the stars counts as a high rating.
    /// </summary>
    private int selectedStars = 5;

    protected override void Awake()
    {
        base.Awake();
        // Star images come from starHolder's children, and their list order decides which stars
        // light up.
        starImageList = new List<Image>(starHolder.ChildrenAsComponents<Image>());
    }

    private void OpenGameURI()
    {
        Application.OpenURL(androidGameURI);
    }

    protected override void AcceptingAction()
    {
        PlayerPrefs.SetInt("RateMeShown", 1);

        //If user rates 
        if (selectedStars >= 4)
        {
            OpenGameURI();
        }
    }

    public void SetActiveStarCount(int starCount)
    {
        selectedStars = starCount;

        for (int i = 0; i < starImageList.Count; i++)
        {
            // For example, starCount 3 with five stars lights indices 0 to 2 and dims 3 and 4;
            // starCount 0 dims them all.
            starImageList[i].sprite = i < starCount ? enabledStarGraphic : disabledStarGraphic;
        }
    }
}
