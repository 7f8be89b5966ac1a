/*
 * Counts ActualTimeUntilDisappear down and, at zero, spawns an optional replacement at the same
 * pose, then destroys or deactivates the object and releases it if held. With flashing on,
 * renderers blink once under FlashTime, slowly for the first half and fast in the last half. The
 * countdown pauses while IsCountingDown is false or, with DisableOnEasy, on Easy; SetRemaingTime
 * lets other code override the remaining time.
 */
using UnityEngine;

public class DisappearWithTime : MonoBehaviour
{
	public bool DeactivateInsteadOfDestroy;

	public bool FlashBeforeDisappearing;

	public bool IsCountingDown = true;

	public float TimeUntilDisappear = 5f;

	public float FlashTime = 6f;

	public bool DisableOnEasy;

	public GameObject ReplaceWith;

	private float ActualTimeUntilDisappear;

	private Renderer[] renderers;

	private bool IsVisible = true;

	private void OnEnable()
	{
		// Start runs only once, so deactivating objects reload their timer here on each enable.
		if (DeactivateInsteadOfDestroy)
		{
			ActualTimeUntilDisappear = TimeUntilDisappear;
		}
	}

	private void Start()
	{
		Reset();
	}

	public void SetRemaingTime(float time)
	{
		ActualTimeUntilDisappear = time;
	}

	public float GetRemainingTime()
	{
		return ActualTimeUntilDisappear;
	}

	private void OnDestroy()
	{
		SetVisibleState(visible: true);
	}

	public void Reset()
	{
		IsVisible = true;
		ActualTimeUntilDisappear = TimeUntilDisappear;
		// Renderers are collected once here, including inactive children; any added later are not
		// flashed.
		renderers = GetComponentsInChildren<Renderer>(includeInactive: true);
	}

	private void Update()
	{
		if (DisableOnEasy && Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
		{
			return;
		}
		if (IsCountingDown)
		{
			ActualTimeUntilDisappear -= Time.deltaTime;
		}
		else
		{
			return;
		}
		if (ActualTimeUntilDisappear <= 0f)
		{
			if (ReplaceWith != null)
			{
				GameObject gameObject = Object.Instantiate(ReplaceWith);
				gameObject.transform.position = base.gameObject.transform.position;
				gameObject.transform.rotation = base.gameObject.transform.rotation;
				gameObject.transform.parent = base.gameObject.transform.parent;
				// The replacement takes this object's parent, and top-level ones go under the map
				// when it exists.
				if (gameObject.transform.parent == null && Singleton<GlobalGameInfo>.Instance.Map != null)
				{
					gameObject.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.transform;
				}
			}
			if (DeactivateInsteadOfDestroy)
			{
				base.gameObject.SetActive(value: false);
			}
			else
			{
				Object.Destroy(base.gameObject);
			}
			// Visibility is restored so a deactivated object comes back shown; Destroy waits until
			// the end of the frame, so the steps below still run.
			SetVisibleState(visible: true);
			Grabbable grabbable = base.gameObject.GetComponentInParent<Grabbable>();
			if (grabbable == null)
			{
				grabbable = base.gameObject.GetComponentInChildren<Grabbable>();
			}
			if (grabbable != null && grabbable.IsGrabbed)
			{
				grabbable.Release();
			}
		}
		else
		{
			if (!FlashBeforeDisappearing)
			{
				return;
			}
			if (ActualTimeUntilDisappear < FlashTime && ActualTimeUntilDisappear >= FlashTime * 0.5f)
			{
				// With FlashTime 6 this runs from 6 down to 3 seconds, toggling every 0.1 s; e.g.
				// 5.95 gives 59, odd, so hidden.
				bool visible = (int)(ActualTimeUntilDisappear / 0.1f) % 2 == 0;
				if (visible != IsVisible)
				{
					SetVisibleState(visible);
				}
			}
			else if (ActualTimeUntilDisappear <= FlashTime * 0.5f)
			{
				// Below half of FlashTime the toggle period halves to 0.05 s.
				bool fastVisible = (int)(ActualTimeUntilDisappear / 0.05f) % 2 == 0;
				if (fastVisible != IsVisible)
				{
					SetVisibleState(fastVisible);
				}
			}
		}
	}

	public void SetVisibleState(bool visible)
	{
		IsVisible = visible;
		if (renderers == null)
		{
			return;
		}
		foreach (Renderer renderer in renderers)
		{
			// Stops at the first destroyed renderer, leaving the rest in their current state.
			if (renderer == null)
			{
				return;
			}
			renderer.enabled = visible;
		}
	}
}
