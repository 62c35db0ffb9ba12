/*
 * UI button standing for one story combat node. Pressing it raises the static OnPress event with
 * this button's identifier, so one listener can track presses from every instance; the Selected
 * and CrossedOut setters update the arrow, colours and cross-out image to match.
 */
using Extensions.Attributes;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class StoryCombatButton : MonoBehaviour
{
    #region Static members

    /// <summary>
    /// Occures when the button is being pressed.
    /// Used to select this button(story combat node).
    /// </summary>
    public static event System.Action<int> OnPress = (a) => { };

    #endregion Static members



    #region Editor fields

    [Header("Images")]
    [SerializeField]
    Image portraitImage;
    [SerializeField]
    Image backgroundImage;
    [SerializeField]
    Image borderImage;

    [Header("Decorations")]
    [SerializeField]
    GameObject crossOutImage;
    [SerializeField]
    GameObject arrowImage;

    [Header("Color settings")]
    [SerializeField]
    Color[] backgroundColors;
    [SerializeField]
    Color[] borderColors;

    [Header("Button")]
    [SerializeField]
    Button buttonReference;

    #endregion Editor fields



    #region Encapsulated fields

    public bool CrossedOut
    {
        get { return crossedOut; }
        set
        {
            crossedOut = value;
            crossOutImage.SetActive(value);

            // Crossing out also disables the button and deselects it; clearing the flag hides the
            // image but leaves interactability as it was.
            if (value)
            {
                Interactable = false;
                Selected = false;
            }
        }
    }

    public int Identifier
    {
        get { return identifier; }
        set { identifier = value; }
    }

    public bool Interactable
    {
        get { return buttonReference.interactable; }
        set { buttonReference.interactable = value; }
    }

    public Sprite Portrait
    {
        get { return portraitImage.sprite; }
        set { portraitImage.sprite = value; }
    }

    public bool Selected
    {
        get { return selected; }
        set
        {
            selected = value;
            arrowImage.SetActive(value);
            // Setting Selected overwrites the background colour, replacing the green set for a
            // final-battle parent.
            backgroundImage.color = backgroundColors[value ? 1 : 0];
            borderImage.color = borderColors[value ? 1 : 0];
        }
    }

    #endregion Encapsulated fields



    #region Methods

    /// <summary>
    /// This method sets appropriate requested event whenever the button is being pressed.
    /// </summary>
    public void StoryCombatButtonAction()
    {
        OnPress.Invoke(identifier);
    }

    void OnTransformParentChanged()
    {
        // Runs whenever the button is reparented; only a parent object named FinalBattleNode
        // changes the colour.
        if (transform.parent.name == "FinalBattleNode")
        {
            backgroundImage.color = Color.green;
        }
    }

    #endregion Methods





    bool crossedOut;
    bool selected;
    int identifier;
}
