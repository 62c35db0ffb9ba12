/*
 * Two-button confirmation popup whose title, caption and button labels are set through properties.
 * Each button fires its specific event, then OnResponse with true or false, and then closes the
 * popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class YesNoPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI title;

	[SerializeField]
	private TextMeshProUGUI caption;

	[SerializeField]
	private TextMeshProUGUI acceptLabel;

	[SerializeField]
	private TextMeshProUGUI cancelLabel;

	/// <summary>
	/// A free integer for callers to attach; this class never reads it.
	/// </summary>
	public int data;

	public string TitleText
	{
		get
		{
			return title.text;
		}
		set
		{
			title.text = value;
		}
	}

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

	public string PositiveButtonText
	{
		get
		{
			return acceptLabel.text;
		}
		set
		{
			acceptLabel.text = value;
		}
	}

	public string NegativeButtonText
	{
		get
		{
			return cancelLabel.text;
		}
		set
		{
			cancelLabel.text = value;
		}
	}

	/// <summary>
	/// Each event starts with an empty delegate, so the buttons can raise it with no subscribers.
	/// </summary>
	public event Action OnNegativeResponse = delegate
	{
	};

	public event Action OnPositiveResponse = delegate
	{
	};

	public event Action<bool> OnResponse = delegate
	{
	};

	public void AcceptButtonAction()
	{
		OnPositiveResponse();
		OnResponse(true);
		Close();
	}

	public void CancelButtonAction()
	{
		OnNegativeResponse();
		OnResponse(false);
		Close();
	}
}
