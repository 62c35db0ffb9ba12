/*
 * Popup showing a settable caption text; ForceClose lets outside code close it.
 */
using TMPro;
using UnityEngine;

public class WaitingPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI caption;

	public string CaptionText
	{
		get
		{
			return caption.text;
		}
		set
		{
			caption.text = value;
		}
	}

	public void ForceClose()
	{
		Close();
	}
}
