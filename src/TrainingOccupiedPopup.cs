/*
 * Popup whose character image sprite callers read or set through CharacterSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingOccupiedPopup : Popup
{
	[SerializeField]
	private Image characterImage;

	public Sprite CharacterSprite
	{
		get
		{
			return characterImage.sprite;
		}
		set
		{
			characterImage.sprite = value;
		}
	}
}
