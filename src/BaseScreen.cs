/*
 * Shows and hides a full UI screen through an Animator "Shown" bool and its CanvasGroup. Hide
 * starts a coroutine that deactivates the GameObject two seconds later; Show stops that coroutine
 * and reactivates the object first, so a quick Hide followed by Show leaves the screen active.
 */
using System.Collections;
using Extensions.UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class BaseScreen : MonoBehaviour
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
			animator.SetBool("Shown", value);
			canvasGroup.interactable = value;
			canvasGroup.blocksRaycasts = value;
		}
	}

	protected virtual void Awake()
	{
		animator = GetComponent<Animator>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public void Hide()
	{
		Shown = false;
		OnHide();
		StartCoroutine(StartAutoDisabling());
	}

	public void Show()
	{
		// This also stops any coroutine a subclass started on this component.
		StopAllCoroutines();
		gameObject.SetActive(true);
		Shown = true;
		OnShow();
	}

	public virtual void OnHide()
	{
	}

	public virtual void OnShow()
	{
	}

	private IEnumerator StartAutoDisabling()
	{
		float time = 0f;
		// This counts scaled frame time, so a timeScale of zero delays the deactivation
		// indefinitely.
		while (time < 2f)
		{
			time += Time.deltaTime;
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
