/*
 * Sets the title, caption and button text of a message box by reading and writing the three
 * serialized text fields directly, with no copy stored in the popup.
 */
using TMPro;
using UnityEngine;

public class MessageBoxPopup : Popup
{
    // Inspector value serialization
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI caption;
    [SerializeField] private TextMeshProUGUI buttonLabel;

    // Properties
    public string TitleText { get => title.text; set => title.text = value; }
    public string CaptionText { get => caption.text; set => caption.text = value; }
    public string ButtonText { get => buttonLabel.text; set => buttonLabel.text = value; }
}
