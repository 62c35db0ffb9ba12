/*
 * Shows and hides a UI decoration by driving an Animator "Shown" bool and switching its
 * CanvasGroup interaction to match. Show and Hide go through Shown, which also sets Interactable,
 * so a hidden decoration stops taking input but its GameObject stays active.
 */
using Extensions.UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class BaseDecoration : MonoBehaviour
{
	protected Animator animator;

	protected CanvasGroup canvasGroup;

	public bool Interactable
	{
		get
		{
			return canvasGroup.interactable;
		}
		set
		{
			if (canvasGroup == null)
			{
				canvasGroup = GetComponent<CanvasGroup>();
			}
			if (value)
			{
				canvasGroup.EnableAllInteraction();
			}
			else
			{
				canvasGroup.DisableAllInteraction();
			}
		}
	}

	protected bool Shown
	{
		get
		{
			return animator.GetBool("Shown");
		}
		set
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			animator.SetBool("Shown", value);
			Interactable = value;
		}
	}

	protected virtual void Awake()
	{
		animator = GetComponent<Animator>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	/// <summary>
	/// The default answer is true for every screen index; subclasses may override it to limit where
	/// the decoration appears.
	/// </summary>
	public virtual bool VisibleInScreen(int screenIndex)
	{
		return true;
	}

	public void Hide()
	{
		Shown = false;
	}

	public void Show()
	{
		Shown = true;
	}
}
